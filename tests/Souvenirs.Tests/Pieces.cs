using UnityEngine;

// Level pieces the tests place in a running game, built as a level would hold them.
public static class Pieces
{
	// A control tip for a command, shown by a tip trigger of one unit at the position until the gotIt message.
	public static Tip Tip(string command, MessageType gotItMessage, Vector3 position)
	{
		GameObject triggerObject = new GameObject("TipTrigger");
		triggerObject.transform.position = position;
		BoxCollider box = triggerObject.AddComponent<BoxCollider>();
		// A trigger box one unit wide and deep and two tall: it reports TicTac entering without
		// blocking him.
		box.size = new Vector3(1f, 2f, 1f);
		box.isTrigger = true;
		TipTrigger tipTrigger = triggerObject.AddComponent<TipTrigger>();
		tipTrigger.m_tip = Tip(command);
		tipTrigger.m_gotItMessage = gotItMessage;
		return tipTrigger.m_tip;
	}

	// A control tip for the given commands, with its bubble parts and a blank key texture.
	private static Tip Tip(params string[] commands)
	{
		GameObject tipObject = new GameObject("Tip");
		Tip tip = tipObject.AddComponent<Tip>();
		// The same commands go to the keyboard and the pad configs, so the tip has keys to show
		// under either device.
		tip.m_keyboardConfig.m_commands.AddRange(commands);
		tip.m_padConfig.m_commands.AddRange(commands);
		Tip.KeyTexture keyTexture = new Tip.KeyTexture();
		keyTexture.m_texture = new Texture2D(32, 32);
		tip.m_keyTextures.Add(keyTexture);
		tip.m_plus = new Texture2D(16, 16);
		tip.m_mouseMove = new Texture2D(32, 32);
		tip.m_keyPrefab = Host.Prefab("Key");
		tip.m_keyPrefab.AddComponent<Renderer>();
		tip.m_bubble = Part("Bubble", tipObject);
		tip.m_bubbleTop_1 = Part("BubbleTop1", tipObject);
		tip.m_bubbleTop_2 = Part("BubbleTop2", tipObject);
		tip.m_bubbleBottom_1 = Part("BubbleBottom1", tipObject);
		tip.m_bubbleBottom_2 = Part("BubbleBottom2", tipObject);
		tip.m_smallBubbles = Part("SmallBubbles", tipObject);
		return tip;
	}

	/// <summary>
	/// The part is parented to the tip object, so moving or destroying the tip carries all its
	/// bubble parts with it.
	/// </summary>
	private static GameObject Part(string name, GameObject parent)
	{
		GameObject part = new GameObject(name);
		part.transform.parent = parent.transform;
		part.AddComponent<Renderer>();
		return part;
	}
}
