/*
 * Shows a speech-bubble hint made of key or button icons for one or more game commands, switching
 * between a keyboard set and a pad set. Each frame, Update asks the input manager whether a
 * joystick is in use and calls setup when that answer changes or a rebuild was requested. setup
 * resolves each command to a key code or a signed axis name and picks a texture for it. It then
 * lays the icons out in one of six arrangements and sizes the bubble pieces around them, leaving
 * everything hidden. display and hide toggle those objects. A static list of all live instances
 * lets display hide every other tip first, and lets setupAll mark every instance for a rebuild.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Instances register in ms_instances from Awake until OnDestroy, so the static helpers reach every
/// live tip in the scene.
/// </summary>
public class Tip : MonoBehaviour
{
	#region Inner structures

	/// <summary>
	/// Each value names how many icons are drawn and how they are arranged: 1, 2 side by side, 2
	/// stacked, 4 in a cross, 1 plus 1 joined by a plus sign, or 1 plus a cross of 4.
	/// </summary>
	public enum TipLayout
	{
		single = 1,
		doubleHorizontal = 2,
		doubleVertical = 3,
		quadruple = 4,
		singlePlusSingle = 5,
		singlePlusQuadruple = 6
	}

	/// <summary>
	/// Holds one input mode's command list and layout; m_keyboardConfig and m_padConfig each hold
	/// one.
	/// </summary>
	[Serializable]
	public class TipConfig
	{
		#region Attributes
		
		/// <summary>
		/// Command names passed to InputManager.getKeyState, indexed from 0. The count must cover
		/// the layout: 1 for single, 2 for the doubles and singlePlusSingle, 4 for quadruple and 5
		/// for singlePlusQuadruple, or setup indexes past the end.
		/// </summary>
		public List<string> m_commands = null;
		public TipLayout m_layout = TipLayout.single;
		
		#endregion
	}

	/// <summary>
	/// Maps one key code or one signed axis name such as "joystick00Axis01-" to its icon.
	/// getKeyTexture matches on either field, and chooseTexture picks m_xbox360Texture over
	/// m_texture when the config flag is set.
	/// </summary>
	[Serializable]
	public class KeyTexture
	{
		#region Attributes
		
		public KeyCode			m_keyCode = KeyCode.None;
		public string			m_axisName = string.Empty;
		public Texture			m_texture = null;
		public Texture			m_xbox360Texture = null;
		public Texture			m_xbox360TextureLinux = null;
		public Texture			m_xbox360TextureMac = null;
		
		#endregion
	}
	
	#endregion

	#region Attributes
	
	/// <summary>
	/// Used when the input manager reports no joystick; m_padConfig is used otherwise.
	/// </summary>
	public TipConfig			m_keyboardConfig = null;
	public TipConfig			m_padConfig = null;
	/// <summary>
	/// Searched in order by getKeyTexture. Entry 0 is the fallback for any unmatched key, so the
	/// list must not be empty.
	/// </summary>
	public List<KeyTexture>		m_keyTextures = null;

	/// <summary>
	/// Shown in place of a second key when a singlePlusSingle command is the literal "mouseMove".
	/// </summary>
	public Texture				m_mouseMove = null;
	/// <summary>
	/// Icon placed between the two parts of the singlePlusSingle and singlePlusQuadruple layouts.
	/// </summary>
	public Texture				m_plus = null;

	public Texture				m_leftStick4Arrows = null;
	public Texture				m_leftStick2ArrowsHorizontal = null;
	public Texture				m_leftStick2ArrowsVertical = null;
	
	public Texture				m_rightStick4Arrows = null;
	public Texture				m_rightStick2ArrowsHorizontal = null;
	public Texture				m_rightStick2ArrowsVertical = null;

	public Texture				m_dPad4Arrows = null;
	public Texture				m_dPad2ArrowsHorizontal = null;
	public Texture				m_dPad2ArrowsVertical = null;

	/// <summary>
	/// Each icon is an instance of this prefab; createKey sets its renderer's "_diffuse" texture.
	/// </summary>
	public GameObject			m_keyPrefab = null;
	public GameObject			m_bubble = null;
	public GameObject			m_bubbleTop_1 = null;
	public GameObject			m_bubbleTop_2 = null;
	public GameObject			m_bubbleBottom_1 = null;
	public GameObject			m_bubbleBottom_2 = null;
	public GameObject			m_smallBubbles = null;

	/// <summary>
	/// Offset from the TicTacManager position used by getPositionOffset, before half the bubble
	/// size is added.
	/// </summary>
	public Vector3				m_offset = new Vector3(0.5f, 0.75f, -1.5f);

	/// <summary>
	/// Starts true so the first Update builds the tip; setupAll sets it again to force a rebuild.
	/// </summary>
	private bool				m_needSetup = true;
	/// <summary>
	/// Bubble size in local units, computed by setup from icon pixel sizes and read by
	/// getPositionOffset.
	/// </summary>
	private Vector3				m_scale  = Vector3.one;

	/// <summary>
	/// Icon objects owned by this tip, destroyed and rebuilt by each setup.
	/// </summary>
	private List<GameObject>	m_keysGameObject = new List<GameObject>();
	/// <summary>
	/// Per-instance materials created by reading renderer.material in createKey. They are tracked
	/// so setup and OnDestroy can destroy them, since Unity does not free them with the objects.
	/// </summary>
	private List<Material>		m_materials = new List<Material>();
	/// <summary>
	/// The joystick state that the current icons were built for; Update compares it with the live
	/// state to detect a mode change.
	/// </summary>
	private bool				m_currentModeIsPad  = false;
	/// <summary>
	/// Remembered so a rebuild triggered while shown can show the new icons again.
	/// </summary>
	private bool				m_isVisible = false;

	private bool				m_useXBox360Textures = false;
	private InputManager		m_inputManager = null;
	
	#endregion
	
	#region Unity callback

	/// <summary>
	/// Registering in Awake instead of Start puts the instance in the list before any other
	/// script's Start can call hideAll or setupAll.
	/// </summary>
	private void Awake()
	{
		Tip.ms_instances.Add(this);
	}

	// Use this for initialization
	private void Start ()
	{
		m_keysGameObject = new List<GameObject>();
		// Must be set before Update runs, since Update and setup call into it without a null
		// check.
		m_inputManager = InputManager.getInstance();
	}

	/// <summary>
	/// Frees the materials first, then the icon objects, and finally unregisters so static calls
	/// never reach a destroyed tip.
	/// </summary>
	private void OnDestroy()
	{
		for (int iIndex = 0; iIndex < m_materials.Count; ++iIndex)
		{
			UnityEngine.Object.Destroy(m_materials[iIndex]);
		}
		m_materials.Clear();

		if (m_keysGameObject != null)
		{
			for (int iIndex = 0; iIndex < m_keysGameObject.Count; ++iIndex)
			{
				UnityEngine.Object.Destroy(m_keysGameObject[iIndex]);
				m_keysGameObject[iIndex] = null;
			}
			m_keysGameObject.Clear();
		}

		Tip.ms_instances.Remove(this);
	}

	// Update is called once per frame
	private void Update ()
	{
		// Runs setup on the first frame and again whenever the input mode flips. setup stores the
		// new mode, so one flip causes exactly one rebuild.
		if (m_needSetup || (m_currentModeIsPad != m_inputManager.useAJoystick ()))
		{
			setup();
			m_needSetup = false;
			if (m_isVisible)
			{
				// setup leaves everything inactive, so a visible tip has to be shown again and
				// repositioned, because its bubble size may have changed.
				this.display();
				this.transform.position = TicTacManager.getInstance().transform.position + getPositionOffset();
			}
		}
	}

	#endregion

	#region public API

	/// <summary>
	/// Hides every registered tip, this one included, before activating its own bubble pieces and
	/// icons, so at most one tip shown through display is visible at a time.
	/// </summary>
	public void display()
	{
		Tip.hideAll ();
		m_bubble.SetActive(true);
		m_bubbleBottom_1.SetActive(true);
		m_bubbleBottom_2.SetActive(true);
		m_bubbleTop_1.SetActive(true);
		m_bubbleTop_2.SetActive(true);
		m_smallBubbles.SetActive(true);
		for (int iKeyIndex = 0; iKeyIndex < m_keysGameObject.Count; ++iKeyIndex)
		{
			m_keysGameObject[iKeyIndex].SetActive(true);
		}
		m_isVisible = true;
	}

	/// <summary>
	/// Deactivates the same objects display activates. The icons are kept, so a later display shows
	/// them again without a rebuild.
	/// </summary>
	public void hide()
	{
		m_bubble.SetActive(false);
		m_bubbleBottom_1.SetActive(false);
		m_bubbleBottom_2.SetActive(false);
		m_bubbleTop_1.SetActive(false);
		m_bubbleTop_2.SetActive(false);
		m_smallBubbles.SetActive(false);
		for (int iKeyIndex = 0; iKeyIndex < m_keysGameObject.Count; ++iKeyIndex)
		{
			m_keysGameObject[iKeyIndex].SetActive(false);
		}
		m_isVisible = false;
	}

	/// <summary>
	/// Must run after Start, since it uses m_inputManager. Objects passed to Destroy are removed at
	/// the end of the frame, but the lists are cleared at once so the new icons replace them.
	/// </summary>
	public void setup()
	{
		// Clean previous setup
		for (int iKeyIndex = 0; iKeyIndex < m_keysGameObject.Count; ++iKeyIndex)
		{
			UnityEngine.Object.Destroy(m_keysGameObject[iKeyIndex]);
			m_keysGameObject[iKeyIndex] = null;
		}
		m_keysGameObject.Clear();
		for (int iIndex = 0; iIndex < m_materials.Count; ++iIndex)
		{
			UnityEngine.Object.Destroy(m_materials[iIndex]);
			m_materials[iIndex] = null;
		}
		m_materials.Clear();

		// Stored here so Update can detect the next mode change.
		m_currentModeIsPad = m_inputManager.useAJoystick();
		// The texture flag is read again on every rebuild, so changing the config followed by
		// setupAll takes effect.
		m_useXBox360Textures = GameData.getInstance().getBool("config.cfg","game","useXBox360Textures");
		
		// Create current tips
		float spaceBetweenKeys = 1f / 32f;
		// spaceBetweenKeys also works as the pixel-to-unit factor: 32 texture pixels make one
		// local unit, and one pixel is the gap between icons. A 64x32 icon becomes 2 by 1 units.
		// m_scale is reset so an unmatched layout leaves a unit bubble.
		m_scale = Vector3.one;
		Texture texture1 = null;
		Texture texture2 = null;
		Texture texture3 = null;
		Texture texture4 = null;
		Texture texture5 = null;
		Texture stickTexture = null;
		float 	xTop = 0;
		float 	yTop = 0;
		float 	yValue = 0;
		float 	xValue = 0;
		float 	invertYValue = 0;
		float 	invertXValue = 0;
		float 	xValue2 = 0;
		float 	yValue2 = 0;
		float 	xPlusValue = 0;
		KeyCode checkedKeyCode = KeyCode.None;
		string 	checkedAxis = string.Empty;
		KeyTexture checkedKeyTexture = null;
		string[] stickAxis = null;
		// Pad mode swaps in the pad config; both configs must be assigned.
		TipConfig currentConfig = m_keyboardConfig;
		
		if (m_currentModeIsPad)		currentConfig = m_padConfig;
		
		// The switch has no default case, so an unlisted layout value creates no icons.
		switch (currentConfig.m_layout)
		{
			// **************************************************
		case TipLayout.single:
			// getKeyToUse resets both ref outputs on each call, so values left over from an
			// earlier command never carry into the next lookup.
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[0]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture1 = chooseTexture(checkedKeyTexture);
			m_keysGameObject.Add(createKey(texture1,new Vector2(0,0),new Vector2(texture1.width * spaceBetweenKeys,texture1.height * spaceBetweenKeys)));
			// An icon narrower than 16 pixels, under half a unit, gets a bubble 20 pixels wide.
			// For a 10x16 icon that gives 0.625 by 0.625 units instead of 0.4375 by 0.625.
			if ((texture1.width * spaceBetweenKeys) < 0.5f)
			{
				// Too thin so make it wider
				m_scale = new Vector3(20.0f * spaceBetweenKeys,
				                      (texture1.height + 4) * spaceBetweenKeys,
				                      1);
			}
			else
			{
				// Otherwise the bubble is the icon plus 4 pixels each way, so a 64x32 icon gives
				// 2.125 by 1.125 units.
				m_scale = new Vector3((texture1.width + 4) * spaceBetweenKeys,
				               (texture1.height + 4) * spaceBetweenKeys,
				               1);
			}
			break;
			// **************************************************
		case TipLayout.doubleHorizontal:
			// The signed axis names are collected so that, when both commands are directions of
			// one stick or pad axis, a single stick icon can replace the two keys.
			stickAxis = new string[2];
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[0]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture1 = chooseTexture(checkedKeyTexture);
			stickAxis[0] = checkedAxis;
			
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[1]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture2 = chooseTexture(checkedKeyTexture);
			stickAxis[1] = checkedAxis;
			
			// Stick icons are only considered with the config flag set; otherwise stickTexture
			// stays null and separate keys are drawn.
			if (m_useXBox360Textures)	stickTexture = getStickTexture(stickAxis);
			
			if(stickTexture != null)
			{
				// We can display it as a stick texture
				m_keysGameObject.Add(createKey(stickTexture,new Vector2(0,0),new Vector2(stickTexture.width * spaceBetweenKeys,stickTexture.height * spaceBetweenKeys)));
				m_scale = new Vector3((stickTexture.width + 4) * spaceBetweenKeys,
				               (stickTexture.height + 4) * spaceBetweenKeys,
				               1);
			}
			else
			{
				// Centres the pair with a one-pixel gap. For widths 32 and 64, xTop is 97/64 =
				// 1.515625. Key 1 sits at -1.015625, covering -1.515625 to -0.515625, and key 2
				// sits at 0.515625, covering -0.484375 to 1.515625, which leaves a 1/32 gap.
				xTop = (texture1.width + texture2.width + 1) * spaceBetweenKeys *0.5f;
				xValue = xTop - (texture1.width * spaceBetweenKeys *0.5f);
				xValue2 = xTop - (texture2.width * spaceBetweenKeys *0.5f);
				
				m_keysGameObject.Add(createKey(texture1,new Vector2(-xValue,0),new Vector2(texture1.width * spaceBetweenKeys,texture1.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(texture2,new Vector2(xValue2,0),new Vector2(texture2.width * spaceBetweenKeys,texture2.height * spaceBetweenKeys)));
				// Width is both icons plus the 1-pixel gap plus 4 pixels of margin. Height uses
				// the taller icon plus 4.
				m_scale = new Vector3((texture1.width + texture2.width + 5) * spaceBetweenKeys,
				               (texture1.height > texture2.height ? texture1.height + 4 : texture2.height + 4) * spaceBetweenKeys,
				               1);
			}
			break;
			// **************************************************
		case TipLayout.doubleVertical:
			stickAxis = new string[2];
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[0]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture1 = chooseTexture(checkedKeyTexture);
			stickAxis[0] = checkedAxis;
			
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[1]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture2 = chooseTexture(checkedKeyTexture);
			stickAxis[1] = checkedAxis;
			
			if (m_useXBox360Textures)	stickTexture = getStickTexture(stickAxis);

			if(stickTexture != null)
			{
				// We can display it as a stick texture
				m_keysGameObject.Add(createKey(stickTexture,new Vector2(0,0),new Vector2(stickTexture.width * spaceBetweenKeys,stickTexture.height * spaceBetweenKeys)));
				m_scale = new Vector3((stickTexture.width + 4) * spaceBetweenKeys,
				               (stickTexture.height + 4) * spaceBetweenKeys,
				               1);
			}
			else
			{
				// Same centring as the horizontal case along y: command 0 goes above the centre
				// and command 1 below, with a one-pixel gap.
				yTop = (texture1.height + texture2.height + 1) * spaceBetweenKeys *0.5f;
				yValue = yTop - (texture1.height * spaceBetweenKeys *0.5f);
				yValue2 = yTop - (texture2.height * spaceBetweenKeys *0.5f);
				
				m_keysGameObject.Add(createKey(texture1,new Vector2(0,yValue),new Vector2(texture1.width * spaceBetweenKeys,texture1.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(texture2,new Vector2(0,-yValue2),new Vector2(texture2.width * spaceBetweenKeys,texture2.height * spaceBetweenKeys)));
				m_scale = new Vector3((texture1.width > texture2.width ? texture1.width + 4 : texture2.width + 4) * spaceBetweenKeys,
				               (texture1.height + texture2.height + 5) * spaceBetweenKeys,
				               1);
			}
			break;
			// **************************************************
		case TipLayout.singlePlusSingle:
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[0]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture1 = chooseTexture(checkedKeyTexture);

			// The literal command "mouseMove" is not looked up in the input manager and uses the
			// mouse icon directly.
			if (currentConfig.m_commands[1] == "mouseMove")
			{
				texture2 = m_mouseMove;
			}
			else
			{
				getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[1]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
				checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
				texture2 = chooseTexture(checkedKeyTexture);
			}

			// Lays out key, plus and key with one-pixel gaps. For widths 32, 16 and 32, xTop is
			// 82/64 = 1.28125, xValue is 0.78125 and xPlusValue is 1.28125 - 1.03125 - 0.25 = 0.
			// The plus is centred, and each key sits 0.78125 to either side.
			xTop = (texture1.width + m_plus.width + texture2.width + 2) * spaceBetweenKeys *0.5f;
			xValue = xTop - (texture1.width * spaceBetweenKeys *0.5f);
			xValue2 = xTop - (texture2.width * spaceBetweenKeys *0.5f);
			xPlusValue = xTop - ((texture1.width+1) * spaceBetweenKeys) - (m_plus.width * spaceBetweenKeys *0.5f);

			m_keysGameObject.Add(createKey(texture1,new Vector2(-xValue,0),new Vector2(texture1.width * spaceBetweenKeys,texture1.height * spaceBetweenKeys)));
			m_keysGameObject.Add(createKey(m_plus,new Vector2(-xPlusValue,0),new Vector2(m_plus.width * spaceBetweenKeys,m_plus.height * spaceBetweenKeys)));
			m_keysGameObject.Add(createKey(texture2,new Vector2(xValue2,0),new Vector2(texture2.width * spaceBetweenKeys,texture2.height * spaceBetweenKeys)));
			// Content is the three widths plus two gap pixels, and the bubble adds 4 more pixels,
			// giving +6.
			m_scale = new Vector3((texture1.width + m_plus.width + texture2.width + 6) * spaceBetweenKeys,
			               (texture1.height > texture2.height ? texture1.height + 4 : texture2.height + 4) * spaceBetweenKeys,
			               1);
			break;
			// **************************************************
		case TipLayout.quadruple:
			// Command order in the cross is 0 on top, 1 on the right, 2 at the bottom and 3 on the
			// left; the stick check ignores that order.
			stickAxis = new string[4];
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[0]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture1 = chooseTexture(checkedKeyTexture);
			stickAxis[0] = checkedAxis;
			
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[1]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture2 = chooseTexture(checkedKeyTexture);
			stickAxis[1] = checkedAxis;
			
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[2]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture3 = chooseTexture(checkedKeyTexture);
			stickAxis[2] = checkedAxis;
			
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[3]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture4 = chooseTexture(checkedKeyTexture);
			stickAxis[3] = checkedAxis;
			
			if (m_useXBox360Textures)	stickTexture = getStickTexture(stickAxis);

			if(stickTexture != null)
			{
				// We can display it as a stick texture
				m_keysGameObject.Add(createKey(stickTexture,new Vector2(0,0),new Vector2(stickTexture.width * spaceBetweenKeys,stickTexture.height * spaceBetweenKeys)));
				m_scale = new Vector3((stickTexture.width + 4) * spaceBetweenKeys,
				               (stickTexture.height + 4) * spaceBetweenKeys,
				               1);
			}
			else
			{
				// The vertical span uses the taller of the left and right icons as the middle row,
				// so the top and bottom icons clear them. The horizontal span adds invertYValue,
				// which is spaceBetweenKeys, to the left and right widths.
				invertYValue = spaceBetweenKeys;
				invertXValue = texture2.height > texture4.height ? texture2.height : texture4.height;
				xTop = (texture2.width + invertYValue + texture4.width) * spaceBetweenKeys *0.5f;
				yTop = (texture1.height + invertXValue + texture3.height) * spaceBetweenKeys *0.5f;
				xValue = xTop - (texture2.width * spaceBetweenKeys *0.5f);
				xValue2 = xTop - (texture4.width * spaceBetweenKeys *0.5f);
				yValue = yTop - (texture1.height * spaceBetweenKeys *0.5f);
				yValue2 = yTop - (texture3.height * spaceBetweenKeys *0.5f);
				
				// Top and bottom icons sit on x = 0, and right and left icons sit on y = 0,
				// forming a cross around the centre.
				m_keysGameObject.Add(createKey(texture1,new Vector2(0,yValue),new Vector2(texture1.width * spaceBetweenKeys,texture1.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(texture2,new Vector2(xValue,0),new Vector2(texture2.width * spaceBetweenKeys,texture2.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(texture3,new Vector2(0,-yValue2),new Vector2(texture3.width * spaceBetweenKeys,texture3.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(texture4,new Vector2(-xValue2,0),new Vector2(texture4.width * spaceBetweenKeys,texture4.height * spaceBetweenKeys)));
				m_scale = new Vector3((texture2.width + invertYValue + texture4.width + 4.0f) * spaceBetweenKeys,
				               (texture1.height + invertXValue + texture3.height + 4.0f) * spaceBetweenKeys,
				               1);
			}
			break;
			// **************************************************
		case TipLayout.singlePlusQuadruple:
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[0]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture1 = chooseTexture(checkedKeyTexture);

			// Command 0 stays a separate key; only commands 1 to 4 are tested as a stick.
			stickAxis = new string[4];
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[1]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture2 = chooseTexture(checkedKeyTexture);
			stickAxis[0] = checkedAxis;

			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[2]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture3 = chooseTexture(checkedKeyTexture);
			stickAxis[1] = checkedAxis;
			
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[3]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture4 = chooseTexture(checkedKeyTexture);
			stickAxis[2] = checkedAxis;
			
			getKeyToUse(m_inputManager.getKeyState(currentConfig.m_commands[4]),ref checkedKeyCode,ref checkedAxis,m_currentModeIsPad);
			checkedKeyTexture = getKeyTexture(checkedKeyCode,checkedAxis);
			texture5 = chooseTexture(checkedKeyTexture);
			stickAxis[3] = checkedAxis;
			
			if (m_useXBox360Textures)	stickTexture = getStickTexture(stickAxis);
			if(stickTexture != null)
			{
				// We can display it as a stick texture
				xTop = (texture1.width + m_plus.width + stickTexture.width + 2) * spaceBetweenKeys *0.5f;
				xValue = xTop - (texture1.width * spaceBetweenKeys *0.5f);
				xValue2 = xTop - (stickTexture.width * spaceBetweenKeys *0.5f);
				xPlusValue = xTop - ((texture1.width+1) * spaceBetweenKeys) - (m_plus.width * spaceBetweenKeys *0.5f);

				m_keysGameObject.Add(createKey(texture1,new Vector2(-xValue,0),new Vector2(texture1.width * spaceBetweenKeys,texture1.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(m_plus,new Vector2(-xPlusValue,0),new Vector2(m_plus.width * spaceBetweenKeys,m_plus.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(stickTexture,new Vector2(xValue2,0),new Vector2(stickTexture.width * spaceBetweenKeys,stickTexture.height * spaceBetweenKeys)));
				m_scale = new Vector3((texture1.width + m_plus.width + stickTexture.width + 6) * spaceBetweenKeys,
				               (texture1.height > stickTexture.height ? texture1.height + 4 : stickTexture.height + 4) * spaceBetweenKeys,
				               1);
			}
			else
			{
				invertYValue = spaceBetweenKeys;
				invertXValue = texture3.height > texture5.height ? texture3.height : texture5.height;
				xTop = (texture3.width + invertYValue + texture5.width) * spaceBetweenKeys *0.5f;
				yTop = (texture2.height + invertXValue + texture4.height) * spaceBetweenKeys *0.5f;
				// xTopAll is half the full row: key, plus, then the cross width. The cross is
				// built around its own centre as in quadruple and then shifted right by xCross,
				// the distance from the row centre to the cross centre.
				float xTopAll = (texture1.width + m_plus.width + texture3.width + invertYValue + texture5.width + 2) * spaceBetweenKeys *0.5f;
				float xValueFirst = xTopAll - (texture1.width * spaceBetweenKeys *0.5f);
				float xCross = xTopAll - xTop;
				xPlusValue = xTopAll - ((texture1.width+1) * spaceBetweenKeys) - (m_plus.width * spaceBetweenKeys *0.5f);
				xValue = xTop - (texture3.width * spaceBetweenKeys *0.5f);
				xValue2 = xTop - (texture5.width * spaceBetweenKeys *0.5f);
				yValue = yTop - (texture2.height * spaceBetweenKeys *0.5f);
				yValue2 = yTop - (texture4.height * spaceBetweenKeys *0.5f);

				// Key and plus are placed from xTopAll. The four cross icons add xCross so the
				// whole cross sits to the right of the plus.
				m_keysGameObject.Add(createKey(texture1,new Vector2(-xValueFirst,0),new Vector2(texture1.width * spaceBetweenKeys,texture1.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(m_plus,new Vector2(-xPlusValue,0),new Vector2(m_plus.width * spaceBetweenKeys,m_plus.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(texture2,new Vector2(xCross,yValue),new Vector2(texture2.width * spaceBetweenKeys,texture2.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(texture3,new Vector2(xValue + xCross, 0),new Vector2(texture3.width * spaceBetweenKeys,texture3.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(texture4,new Vector2(xCross,-yValue2),new Vector2(texture4.width * spaceBetweenKeys,texture4.height * spaceBetweenKeys)));
				m_keysGameObject.Add(createKey(texture5,new Vector2(-xValue2 + xCross,0),new Vector2(texture5.width * spaceBetweenKeys,texture5.height * spaceBetweenKeys)));
				m_scale = new Vector3((texture1.width + m_plus.width + texture3.width + invertYValue + texture5.width + 6.0f) * spaceBetweenKeys,
				               (texture2.height + invertXValue + texture4.height + 4.0f) * spaceBetweenKeys,
				               1);
			}
			break;
		}

		// The top and bottom strips are one pixel tall and 2 and 4 pixels narrower than the
		// bubble. They stack just outside its edges to step the outline inward. A z of 0.125
		// places them behind the icons, which sit at -0.01.
		m_bubble.transform.localScale = m_scale;
		m_bubbleBottom_1.transform.localScale = new Vector3(m_scale.x - (2.0f * spaceBetweenKeys),spaceBetweenKeys,1);
		m_bubbleBottom_1.transform.localPosition = new Vector3(0,
		                                                       - m_scale.y * 0.5f - 0.5f * spaceBetweenKeys,
		                                                       0.125f);
		m_bubbleBottom_2.transform.localScale = new Vector3(m_scale.x - (4.0f * spaceBetweenKeys),spaceBetweenKeys,1);
		m_bubbleBottom_2.transform.localPosition = new Vector3(0,
		                                                       - m_scale.y * 0.5f - 1.5f * spaceBetweenKeys,
		                                                       0.125f);
		m_bubbleTop_1.transform.localScale = new Vector3(m_scale.x - (2.0f * spaceBetweenKeys),spaceBetweenKeys,1);
		m_bubbleTop_1.transform.localPosition = new Vector3(0,
		                                                    m_scale.y * 0.5f + 0.5f * spaceBetweenKeys,
		                                                    0.125f);
		m_bubbleTop_2.transform.localScale = new Vector3(m_scale.x - (4.0f * spaceBetweenKeys),spaceBetweenKeys,1);
		m_bubbleTop_2.transform.localPosition = new Vector3(0,
		                                                    m_scale.y * 0.5f + 1.5f * spaceBetweenKeys,
		                                                    0.125f);
		
		// Placed at minus half the bubble size on both axes, so this object follows the bubble's
		// lower-left corner as it grows.
		m_smallBubbles.transform.localPosition = new Vector3(-m_scale.x * 0.5f,
		                                                     -m_scale.y * 0.5f,
		                                                     0);

		// Leaves the bubble hidden like the new icons; only display makes them visible.
		m_bubble.SetActive(false);
		m_bubbleBottom_1.SetActive(false);
		m_bubbleBottom_2.SetActive(false);
		m_bubbleTop_1.SetActive(false);
		m_bubbleTop_2.SetActive(false);
		m_smallBubbles.SetActive(false);
	}
	
	#endregion

	#region Private functions

	/// <summary>
	/// Resolves one command's bindings to a single icon key. In keyboard mode it prefers codes
	/// below JoystickButton0, then any code, then a signed axis. In pad mode it prefers a signed
	/// axis, then a joystick button code, then any other code. An axis result is the axis name with
	/// "+" or "-" for its direction.
	/// </summary>
	private void getKeyToUse(InputManager.KeyState keyState,ref KeyCode keyCodeToUse,ref string axisToUse,bool preferPad)
	{
		// Both outputs are cleared first, so a command with no bindings yields None and an empty
		// axis, which getKeyTexture maps to its fallback entry.
		keyCodeToUse = KeyCode.None;
		axisToUse = string.Empty;
		if (!preferPad)
		{
			if(keyState.keyCode_1 != KeyCode.None && keyState.keyCode_1 < KeyCode.JoystickButton0)
			{
				keyCodeToUse = keyState.keyCode_1;
			}
			else if(keyState.keyCode_2 != KeyCode.None && keyState.keyCode_2 < KeyCode.JoystickButton0)
			{
				keyCodeToUse = keyState.keyCode_2;
			}
			else if(keyState.keyCode_1 != KeyCode.None)
			{
				keyCodeToUse = keyState.keyCode_1;
			}
			else if(keyState.keyCode_2 != KeyCode.None)
			{
				keyCodeToUse = keyState.keyCode_2;
			}
			else if (keyState.direction_1 != 0)
			{
				axisToUse = keyState.axeName_1 + (keyState.direction_1>0 ? "+" : "-");
			}
			else if (keyState.direction_2 != 0)
			{
				axisToUse = keyState.axeName_2 + (keyState.direction_2>0 ? "+" : "-");
			}
		}
		else
		{
			if (keyState.direction_1 != 0)
			{
				axisToUse = keyState.axeName_1 + (keyState.direction_1>0 ? "+" : "-");
			}
			else if (keyState.direction_2 != 0)
			{
				axisToUse = keyState.axeName_2 + (keyState.direction_2>0 ? "+" : "-");
			}
			else if(keyState.keyCode_1 >= KeyCode.JoystickButton0)
			{
				keyCodeToUse = keyState.keyCode_1;
			}
			else if(keyState.keyCode_2 >= KeyCode.JoystickButton0)
			{
				keyCodeToUse = keyState.keyCode_2;
			}
			else if(keyState.keyCode_1 != KeyCode.None && keyState.keyCode_1 < KeyCode.JoystickButton0)
			{
				keyCodeToUse = keyState.keyCode_1;
			}
			else if(keyState.keyCode_2 != KeyCode.None && keyState.keyCode_2 < KeyCode.JoystickButton0)
			{
				keyCodeToUse = keyState.keyCode_2;
			}
		}
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so an entry matches on a non-None key code or on a
	/// non-empty axis name, and the first match in list order wins. With no match, entry 0 is
	/// returned, so an empty list throws here.
	/// </summary>
	private KeyTexture getKeyTexture(KeyCode keyCode, string axis)
	{
		// Find the first compliant key texture. If not, return the first key texture by default
		for (int iIndex = 0 ; iIndex < m_keyTextures.Count; ++iIndex)
		{
			if(keyCode != KeyCode.None && keyCode == m_keyTextures[iIndex].m_keyCode ||
			   axis.Length > 0 && axis == m_keyTextures[iIndex].m_axisName)
			{
				return m_keyTextures[iIndex];
			}
		}
		
		return m_keyTextures[0];
	}

	/// <summary>
	/// Falls back to m_texture when the flag is off or the entry has no m_xbox360Texture.
	/// </summary>
	private Texture chooseTexture(KeyTexture keyTexture)
	{
		if(m_useXBox360Textures && keyTexture.m_xbox360Texture != null)
		{
			return keyTexture.m_xbox360Texture;
		}
		
		return keyTexture.m_texture;
	}
	
	/// <summary>
	/// Reading renderer.material gives this key its own material instance, which is why it is
	/// recorded in m_materials. The key is parented with local coordinates, so positions are
	/// relative to the tip, and it starts inactive until display.
	/// </summary>
	private GameObject createKey(Texture t, Vector2 localPosition, Vector2 localScale)
	{
		GameObject newKey = UnityEngine.Object.Instantiate(m_keyPrefab) as GameObject;
		Material material = newKey.renderer.material;
		material.SetTexture("_diffuse",t);
		m_materials.Add(material);
		newKey.transform.parent = this.transform;
		newKey.transform.localPosition = new Vector3(localPosition.x, localPosition.y, -0.01f);
		newKey.transform.localScale = new Vector3(localScale.x, localScale.y, 1);
		newKey.SetActive(false);
		
		return newKey;
	}

	/// <summary>
	/// The four-direction sets are checked before the two-direction ones, but the length check in
	/// axisArrayAreEqual means a two-entry array can only match a two-entry set. Returns null when
	/// no set matches, including when any entry is an empty axis from a button binding.
	/// </summary>
	private Texture getStickTexture(string[] axis)
	{
		if(axisArrayAreEqual(axis,ms_leftStickAxis))				return m_leftStick4Arrows;
		else if(axisArrayAreEqual(axis,ms_rightStickAxis))			return m_rightStick4Arrows;
		else if(axisArrayAreEqual(axis,ms_leftStickAxisHorizontal))	return m_leftStick2ArrowsHorizontal;
		else if(axisArrayAreEqual(axis,ms_leftStickAxisVertical))	return m_leftStick2ArrowsVertical;
		else if(axisArrayAreEqual(axis,ms_rightStickAxisHorizontal))return m_rightStick2ArrowsHorizontal;
		else if(axisArrayAreEqual(axis,ms_rightStickAxisVertical))	return m_rightStick2ArrowsVertical;
		else if(axisArrayAreEqual(axis,ms_dPadAxis))				return m_dPad4Arrows;
		else if(axisArrayAreEqual(axis,ms_dPadAxisHorizontal))		return m_dPad2ArrowsHorizontal;
		else if(axisArrayAreEqual(axis,ms_dPadAxisVertical))		return m_dPad2ArrowsVertical;
		return null;
	}

	/// <summary>
	/// This is an order-independent membership test on arrays of equal length. {"a-","a+"} matches
	/// {"a+","a-"}, and a repeated entry such as {"a-","a-"} also matches {"a-","a+"}, since only
	/// axis1 entries are looked up in axis2.
	/// </summary>
	private bool axisArrayAreEqual(string[] axis1, string[] axis2)
	{
		if (axis1.Length == axis2.Length)
		{
			for (int iIndex = 0; iIndex < axis1.Length; ++iIndex)
			{
				bool found = false;
				for (int iIndex2 = 0; iIndex2 < axis2.Length && !found; ++iIndex2)
				{
					if(axis1[iIndex] == axis2[iIndex2])
					{
						found = true;
					}
				}
				if(!found)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds half the bubble size to m_offset, so a bigger bubble shifts further from the anchor.
	/// The extra 0.0625 in y is two pixels at 32 pixels per unit.
	/// </summary>
	public Vector3 getPositionOffset()
	{
		return new Vector3(m_offset.x + m_scale.x * 0.5f,
		                   m_offset.y + m_scale.y * 0.5f + 0.0625f,
		                   m_offset.z);
	}

	#endregion

	#region Static Functions

	/// <summary>
	/// Only sets flags; each tip rebuilds in its own next Update, so callers see no change in the
	/// same frame.
	/// </summary>
	public static void setupAll()
	{
		foreach (Tip iTip in Tip.ms_instances)
		{
			iTip.m_needSetup = true;
		}
	}

	/// <summary>
	/// Calls hide on every registered instance.
	/// </summary>
	public static void hideAll()
	{
		foreach (Tip iTip in Tip.ms_instances)
		{
			iTip.hide();
		}
	}

	#endregion

	#region Static attributes

	/// <summary>
	/// Shared by all tips; filled in Awake and emptied in OnDestroy.
	/// </summary>
	private static List<Tip> ms_instances = new List<Tip>();

	/// <summary>
	/// Reference axis sets compared by getStickTexture. Each entry is an axis name plus the sign
	/// suffix added by getKeyToUse.
	/// </summary>
	private static string[] ms_leftStickAxis 	= new string[] {"joystick00Axis01-","joystick00Axis01+","joystick00Axis02-","joystick00Axis02+"};
	private static string[] ms_leftStickAxisHorizontal = new string[] {"joystick00Axis01-","joystick00Axis01+"};
	private static string[] ms_leftStickAxisVertical = new string[] {"joystick00Axis02-","joystick00Axis02+"};
	private static string[] ms_rightStickAxis 	= new string[] {"joystick00Axis04-","joystick00Axis04+","joystick00Axis05-","joystick00Axis05+"};
	private static string[] ms_rightStickAxisHorizontal = new string[] {"joystick00Axis04-","joystick00Axis04+"};
	private static string[] ms_rightStickAxisVertical = new string[] {"joystick00Axis05-","joystick00Axis05+"};
	private static string[] ms_dPadAxis 		= new string[] {"joystick00Axis06-","joystick00Axis06+","joystick00Axis07-","joystick00Axis07+"};
	private static string[] ms_dPadAxisHorizontal = new string[] {"joystick00Axis06-","joystick00Axis06+"};
	private static string[] ms_dPadAxisVertical = new string[] {"joystick00Axis07-","joystick00Axis07+"};

	#endregion
}
