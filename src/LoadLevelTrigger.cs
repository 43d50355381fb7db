/*
 * Loads m_levelName at spawn point m_spawnIndex through SceneManager when either the m_message
 * broadcast or m_loadMessage fires.
 */
using UnityEngine;

public class LoadLevelTrigger : Trigger
{
	public string m_levelName = string.Empty;
	
	public int m_spawnIndex;
	public MessageType m_message;
	
	public Message m_loadMessage;
	
	// Use this for initialization
	void Start ()
	{
		// setupTrigger comes from the Trigger base and runs before both listeners are added;
		// OnDestroy removes both.
		setupTrigger ();
	
		registerForMessage( m_message, loadLevel );
		m_loadMessage.register( loadLevel );
	}
	
	void OnDestroy()
	{
		unregisterForMessage(m_message, loadLevel);
		m_loadMessage.unregister();
	}
	
	private void loadLevel()
	{
		SceneManager.load( m_levelName, m_spawnIndex );
	}
}
