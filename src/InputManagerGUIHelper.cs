using System.Collections.Generic;
using System.Globalization;
using System.IO;

using UnityEngine;


/**
 * @brief This class permit to provide a complete input solution in Unity, providing graphical rendering for the editor.
 */
public class InputManagerGUIHelper: MonoBehaviour
{
	/// Constant defining the maximum number of controller
	private const int m_padCount = 4;

	/// Constant defining the number of analog axis per joystick
	private const int m_axisCountPerPad = 10;

	public float m_doubleClickInterval = 0.4f;			/**< Time the user have to double click in seconds to edit a keyboard command under the graphical editor. */
	public float m_axisDetectionThreshold = 0.85f;		/**< Threshold used to detect axis movement to associate to a command under the graphical editor. */
	public bool m_skipThirdAxis = true;					/**< Axis 3 may be the triggers, so it is better to skip it when listening for joystick inputs. */
	public bool m_useSpecificJoystick = false;			/**< If the game target a specific joystick, set it to true. */
	public KeyCode m_cancelKey = KeyCode.Escape;		/**< Define the key to cancel an edition under the graphical editor. */
	public GUISkin m_skin;								/**< Skin used by the graphical editor. */

	/// <summary>
	/// -1 means no field is being edited. Otherwise this holds the fieldID passed in, which is the
	/// row index in displayAllCommands.
	/// </summary>
	private int m_currentEditFieldID = -1;
	/// <summary>
	/// Seconds since the last single click on a key button. A click resets it to 0, and a second
	/// click within m_doubleClickInterval enters edit mode.
	/// </summary>
	private float m_lastClickAge = 0.0f;
	private bool m_editPrimary = false;
	private float m_previousFrameTime = 0.0f;

	protected InputManager m_inputManager;

	private bool m_initialized = false;

	/// Called by Unity to initialize the helper.
	private void Start()
	{
		initialize();
	}


	// Class members implementation

	protected void initialize()
	{
		if (!m_initialized)
		{
			m_inputManager = InputManager.getInstance();
			m_initialized = true;
		}
	}

	/// Called by Unity to update the InputManager.
	private void Update()
	{
		update();
	}

	protected void update()
	{
		// Uses real time so double-click detection is not affected by Time.timeScale.
		// m_previousFrameTime starts at 0, so the first frame adds the whole time since startup
		// and no early click counts as a double click.
		m_lastClickAge += Time.realtimeSinceStartup - m_previousFrameTime;	
		m_previousFrameTime = Time.realtimeSinceStartup;;
	}

	protected string getPrimaryKeyStateString(InputManager.KeyState keyState)
	{
		// Give priority to the keyboard key code, if exists
		string keyStateName = keyState.keyCode_1.ToString();

		if (keyState.direction_1 != 0)
		{
			// The axis label wins over the key code when the slot is an axis. For example,
			// "mouseWheel" with direction -1 reads "mouseWheel-".
			keyStateName = keyState.axeName_1 + (keyState.direction_1 > 0 ? "+" : "-");
		}

		return keyStateName;
	}

	protected string getSecondaryKeyStateString(InputManager.KeyState keyState)
	{
		// Give priority to the keyboard key code, if exists
		string keyStateName = keyState.keyCode_2.ToString();

		if (keyState.direction_2 != 0)
		{
			keyStateName = keyState.axeName_2 + (keyState.direction_2 > 0 ? "+" : "-");
		}

		return keyStateName;
	}

	/// Called by display to manage user input under the graphical editor.
	protected InputManager.KeyState inputChangeField(int fieldID, InputManager.KeyState keyState, Rect rectangle)
	{
		GUI.BeginGroup(rectangle);

		// Each section is half the width and an axis dead zone row is split in thirds. With a
		// width of 300, each section is 150 and the title, slider and number are 50 each.
		Rect primarySectionRectangle = new Rect(0.0f, 0.0f, rectangle.width * 0.5f, rectangle.height);
		Rect secondarySectionRectangle = new Rect(rectangle.width * 0.5f, 0.0f, rectangle.width * 0.5f, rectangle.height);

		Rect primaryKeyRectangle = new Rect(
			0.0f,
			0.0f,
			primarySectionRectangle.width,
			primarySectionRectangle.height);

		Rect primaryDeadZoneTitleRectangle = new Rect(
			0.0f,
			primarySectionRectangle.height * 0.5f,
			primarySectionRectangle.width / 3.0f,
			primarySectionRectangle.height * 0.5f);

		Rect primaryDeadZoneRectangle = new Rect(
			primarySectionRectangle.width / 3.0f,
			primarySectionRectangle.height * 0.5f,
			primarySectionRectangle.width / 3.0f,
			primarySectionRectangle.height * 0.5f);

		Rect primaryDeadZoneNumberRectangle = new Rect(
			primarySectionRectangle.width / 3.0f * 2.0f,
			primarySectionRectangle.height * 0.5f,
			primarySectionRectangle.width / 3.0f,
			primarySectionRectangle.height * 0.5f);
			
		Rect secondaryKeyRectangle = new Rect(
			0.0f,
			0.0f,
			secondarySectionRectangle.width,
			secondarySectionRectangle.height);

		// An axis slot gives the lower half of its height to the dead zone row.
		if (keyState.direction_1 != 0)
		{
			primaryKeyRectangle.height *= 0.5f;
		}
		
		if (keyState.direction_2 != 0)
		{
			secondaryKeyRectangle.height *= 0.5f;
		}

		// Build the answer message
		// Not changed, by default, are the parameters passed as arguments
		InputManager.KeyState newKeyState = new InputManager.KeyState();
		
		// Is still edition required
		bool stillEditing = true;

		// Support cancel
		if (Input.GetKeyDown(m_cancelKey))
		{
			// Checked before drawing, so a cancelled field already draws in normal mode in this
			// same call.
			m_currentEditFieldID = -1;
			m_editPrimary = false;
		}

		if (m_currentEditFieldID != fieldID)
		{
			GUI.BeginGroup(primarySectionRectangle, GUI.skin.GetStyle("keyBackground"));

			if (GUI.Button(primaryKeyRectangle, getPrimaryKeyStateString(keyState), "keyLabel"))
			{
				if (m_lastClickAge < m_doubleClickInterval)
				{
					m_currentEditFieldID = fieldID;
					m_editPrimary = true;
				}
				else
				{
					m_lastClickAge = 0.0f;
				}
			}

			if (keyState.direction_1 != 0)
			{
				GUI.Label(primaryDeadZoneTitleRectangle, "Dead zone", "deadZoneTitleLabel");
				newKeyState.deadZone_1 = GUI.HorizontalSlider(primaryDeadZoneRectangle, keyState.deadZone_1, 0.0f, 1.0f);
				GUI.Label(primaryDeadZoneNumberRectangle, string.Format("{0:0.##}", newKeyState.deadZone_1), "deadZoneNumberLabel");
			}

			GUI.EndGroup();

			GUI.BeginGroup(secondarySectionRectangle, GUI.skin.GetStyle("keyBackground"));

			if (GUI.Button(secondaryKeyRectangle, getSecondaryKeyStateString(keyState), "keyLabel"))
			{
				if (m_lastClickAge < m_doubleClickInterval)
				{
					m_currentEditFieldID = fieldID;
					m_editPrimary = false;
				}
				else
				{
					m_lastClickAge = 0.0f;
				}
			}

			if (keyState.direction_2 != 0)
			{
				// The primary rectangles are reused here because they are relative to the current
				// group and both sections have the same size.
				GUI.Label(primaryDeadZoneTitleRectangle, "Dead zone", "deadZoneTitleLabel");			
				newKeyState.deadZone_2 = GUI.HorizontalSlider(primaryDeadZoneRectangle, keyState.deadZone_2, 0.0f, 1.0f);
				GUI.Label(primaryDeadZoneNumberRectangle, string.Format("{0:0.##}", newKeyState.deadZone_2), "deadZoneNumberLabel");
			}

			GUI.EndGroup();
		}
		else
		{
			if (m_editPrimary)
			{
				GUI.BeginGroup(primarySectionRectangle, GUI.skin.GetStyle("pressKeyBackground"));
				
				if (keyState.direction_1 != 0)
				{
					// While waiting for input no slider is shown, so the prompt takes the full
					// height again.
					primaryKeyRectangle.height *= 2.0f;
				}
				
				GUI.Label(primaryKeyRectangle, "Press a key", "pressKeyLabel");
				GUI.EndGroup();

				GUI.BeginGroup(secondarySectionRectangle, GUI.skin.GetStyle("keyBackground"));		
				GUI.Label(secondaryKeyRectangle, getSecondaryKeyStateString(keyState), "keyLabel");

				if (keyState.direction_2 != 0)
				{
					GUI.Label(primaryDeadZoneTitleRectangle, "Dead zone", "deadZoneTitleLabel");				
					newKeyState.deadZone_2 = GUI.HorizontalSlider(primaryDeadZoneRectangle, keyState.deadZone_2, 0.0f, 1.0f);
					GUI.Label(primaryDeadZoneNumberRectangle, string.Format("{0:0.##}", newKeyState.deadZone_2), "deadZoneNumberLabel");
				}

				GUI.EndGroup();
			}
			else
			{
				GUI.BeginGroup(primarySectionRectangle, GUI.skin.GetStyle("keyBackground"));
				
				GUI.Label(primaryKeyRectangle, getPrimaryKeyStateString(keyState), "keyLabel");
				
				if (keyState.direction_1 != 0)
				{
					GUI.Label(primaryDeadZoneTitleRectangle, "Dead zone", "deadZoneTitleLabel");				
					newKeyState.deadZone_1 = GUI.HorizontalSlider(primaryDeadZoneRectangle, keyState.deadZone_1, 0.0f, 1.0f);
					GUI.Label(primaryDeadZoneNumberRectangle, string.Format("{0:0.##}", newKeyState.deadZone_1), "deadZoneNumberLabel");
				}
				
				GUI.EndGroup();
				
				GUI.BeginGroup(secondarySectionRectangle, GUI.skin.GetStyle("pressKeyBackground"));

				if (keyState.direction_2 != 0)
				{
					secondaryKeyRectangle.height *= 2.0f;
				}

				GUI.Label(secondaryKeyRectangle, "Press a key", "pressKeyLabel");
				GUI.EndGroup();
			}

			// Test Mouse event
			if (Event.current.type == EventType.MouseDown)
			{
				if (m_editPrimary)
				{
					newKeyState.keyCode_1 = getMouseInput();
				}
				else
				{
					newKeyState.keyCode_2 = getMouseInput();
				}

				stillEditing = false;
			}
			else if (Event.current.type == EventType.KeyDown || Event.current.shift)
			{
				// Test Keyboard event
				if (m_editPrimary)
				{
					newKeyState.keyCode_1 = getKeyboardInput();
				}
				else
				{
					newKeyState.keyCode_2 = getKeyboardInput();
				}

				stillEditing = false;
			}
			else
			{
				// Test Joystick event
				if (m_editPrimary)
				{
					newKeyState.keyCode_1 = getJoystickButton();
				}
				else
				{
					newKeyState.keyCode_2 = getJoystickButton();
				}

				// Only the edited slot's key code can be set, so checking both is the same as
				// checking that slot.
				if (newKeyState.keyCode_1 == KeyCode.None && 
				    newKeyState.keyCode_2 == KeyCode.None)
				{
					// Then test Joystick axis event
					InputManager.KeyState axisState = getAxis();
					if (axisState.direction_1 != 0)
					{
						if (m_editPrimary)
						{
							newKeyState.axeName_1 = axisState.axeName_1;
							newKeyState.direction_1 = axisState.direction_1;
						}
						else
						{
							// getAxis always reports in slot 1, so the result is moved to slot 2
							// when editing the secondary key.
							newKeyState.axeName_2 = axisState.axeName_1;
							newKeyState.direction_2 = axisState.direction_1;
						}

						stillEditing = false;
					}
				}
				else
				{
					stillEditing = false;
				}
			}
		}

		GUI.EndGroup();

		// Update edition state
		if (!stillEditing)
		{
			// Leaving edit mode here lets the next call show the new binding instead of the
			// prompt.
			m_currentEditFieldID = -1;
			m_editPrimary = false;
		}

		// Return the new key state
		return newKeyState;
	}

	/// Called by display to manage user input under the graphical editor.
	protected InputManager.KeyState inputChangeFieldSingle(int fieldID, InputManager.KeyState keyState, Rect rectangle)
	{
		// Support cancel input
		if (Input.GetKeyDown(m_cancelKey))
		{
			m_currentEditFieldID = -1;
		}
		
		if (m_currentEditFieldID != fieldID)
		{
			GUI.BeginGroup(rectangle, GUI.skin.GetStyle("keyBackground"));
		}
		else
		{
			GUI.BeginGroup(rectangle, GUI.skin.GetStyle("pressKeyBackground"));
		}

		// Define display geometry
		Rect primaryKeyRectangle = new Rect(
			0.0f,
			0.0f,
			rectangle.width,
			rectangle.height);
		
		Rect primaryDeadZoneTitleRectangle = new Rect(
			0.0f,
			rectangle.height * 0.5f,
			rectangle.width / 3.0f,
			rectangle.height * 0.5f);
		
		Rect primaryDeadZoneRectangle = new Rect(
			rectangle.width / 3.0f,
			rectangle.height * 0.5f,
			rectangle.width / 3.0f,
			rectangle.height * 0.5f);
		
		Rect primaryDeadZoneNumberRectangle = new Rect(
			rectangle.width / 3.0f * 2.0f,
			rectangle.height * 0.5f,
			rectangle.width / 3.0f,
			rectangle.height * 0.5f);

		if (keyState.direction_1 != 0)
		{
			primaryKeyRectangle.height *= 0.5f;
		}
		
		// Build InputManager answer message
		// Not changed, by default, are the parameters passed as arguments
		InputManager.KeyState newKeyState = new InputManager.KeyState();
		
		// Is still edition required
		bool stillEditing = true;

		if (m_currentEditFieldID != fieldID)
		{
			if (GUI.Button(primaryKeyRectangle, getPrimaryKeyStateString(keyState), "keyLabel"))
			{
				// Detect double click please
				if (m_lastClickAge < m_doubleClickInterval)
				{
					m_currentEditFieldID = fieldID;
				}
				else
				{
					m_lastClickAge = 0.0f;
				}
			}

			if (keyState.direction_1 != 0)
			{
				GUI.Label(primaryDeadZoneTitleRectangle, "Dead zone", "deadZoneTitleLabel");				
				newKeyState.deadZone_1 = GUI.HorizontalSlider(primaryDeadZoneRectangle, keyState.deadZone_1, 0.0f, 1.0f);
				
				GUI.Label(primaryDeadZoneNumberRectangle, string.Format("{0:0.##}", newKeyState.deadZone_1), "deadZoneNumberLabel");
			}
		}
		else
		{
			GUI.Label(primaryKeyRectangle, "Press a key", "pressKeyLabel");
			
			// Test Mouse event
			if (Event.current.type == EventType.MouseDown)
			{
				newKeyState.keyCode_1 = getMouseInput();
				stillEditing = false;
			}
			else if (Event.current.type == EventType.KeyDown || Event.current.shift)
			{
				// Test Keyboard event
				newKeyState.keyCode_1 = getKeyboardInput();
				stillEditing = false;
			}
			else
			{
				// Test Joystick event
				newKeyState.keyCode_1 = getJoystickButton();
				
				if (newKeyState.keyCode_1 == KeyCode.None)
				{
					// Then test Joystick axis event
					InputManager.KeyState axisState = getAxis();
					if (axisState.direction_1 != 0)
					{
						newKeyState.axeName_1 = axisState.axeName_1;
						newKeyState.direction_1 = axisState.direction_1;
						stillEditing = false;
					}
				}
				else
				{
					stillEditing = false;
				}
			}
		}	
		
		GUI.EndGroup();
		
		// Update edition state
		if (!stillEditing)
		{
			m_currentEditFieldID = -1;
		}
		
		// Return new keystate
		return newKeyState;
	}

	/// Find a mouse button press event.
	private KeyCode getMouseInput()
	{
		if (Input.GetKeyDown(KeyCode.Mouse0))
		{
			return KeyCode.Mouse0;
		}
		
		if (Input.GetKeyDown(KeyCode.Mouse1))
		{
			return KeyCode.Mouse1;
		}
		
		if (Input.GetKeyDown(KeyCode.Mouse2))
		{
			return KeyCode.Mouse2;
		}
		
		if (Input.GetKeyDown(KeyCode.Mouse3))
		{
			return KeyCode.Mouse3;
		}
		
		if (Input.GetKeyDown(KeyCode.Mouse4))
		{
			return KeyCode.Mouse4;
		}
		
		if (Input.GetKeyDown(KeyCode.Mouse5))
		{
			return KeyCode.Mouse5;
		}
		
		if (Input.GetKeyDown(KeyCode.Mouse6))
		{
			return KeyCode.Mouse6;
		}

		return KeyCode.None;
	}

	/// Find a keyboard key press event.
	private KeyCode getKeyboardInput()
	{
		KeyCode keyCode = Event.current.keyCode;
			
		// A key code of None with shift held means Shift was pressed alone. Left Shift wins when
		// both are held.
		if (keyCode == KeyCode.None && Event.current.shift)
		{
			if (Input.GetKey(KeyCode.LeftShift))
			{
				keyCode = KeyCode.LeftShift;
			}
			else
			{
				keyCode = KeyCode.RightShift;
			}
		}

		return keyCode;
	}

	/// Find a joystick button event.
	private KeyCode getJoystickButton()
	{
		if (m_useSpecificJoystick)
		{
			// Scans the per-pad codes from Joystick1Button0 through Joystick4Button19 in enum
			// order. The other branch scans the any-joystick codes. The first held button is
			// returned.
			for (KeyCode keycode = KeyCode.Joystick1Button0; keycode <= KeyCode.Joystick4Button19; keycode++)
			{
				if (Input.GetKey(keycode))
				{
					return keycode;
				}
			}
		}
		else
		{
			for (KeyCode keycode = KeyCode.JoystickButton0; keycode <= KeyCode.JoystickButton19; keycode++)
			{
				if (Input.GetKey(keycode))
				{
					return keycode;
				}
			}
		}

		return KeyCode.None;
	}

	/// Find a joystick axis event.
	private InputManager.KeyState getAxis()
	{
		InputManager.KeyState keyState = new InputManager.KeyState();

		// Detect input on joystick axis 
		if (m_useSpecificJoystick)
		{
			for (int i = 0; i < m_padCount; ++i)
			{	
				for (int j = 0; j < m_axisCountPerPad; ++j)
				{	
					// The third axis (j == 2) is skipped only on the Windows player.
					if (j == 2 && m_skipThirdAxis && Application.platform == RuntimePlatform.WindowsPlayer)
					{
						continue;
					}

					// Names use one-based two-digit indices, so pad 2 axis 3 becomes
					// "joystick02Axis03". Every such name, the "joystick00AxisNN" names and
					// "mouseWheel" must be defined in the project's input axes.
					string axeName = string.Format("joystick{0:00}Axis{1:00}", (i + 1), (j + 1));
					
					// A near-full deflection is needed so a resting stick is not bound. The
					// positive side is tested before the negative side.
					if (Input.GetAxisRaw(axeName) > m_axisDetectionThreshold)
					{
						keyState.axeName_1 = axeName;
						keyState.direction_1 = 1;
						return keyState;
					}
					
					if (Input.GetAxisRaw(axeName) < -m_axisDetectionThreshold)
					{
						keyState.axeName_1 = axeName;
						keyState.direction_1 = -1;
						return keyState;
					}
				}
			}
		}
		else
		{
			for (int j = 0; j < m_axisCountPerPad; j++)
			{	
				if (j == 2 && m_skipThirdAxis && Application.platform == RuntimePlatform.WindowsPlayer)
				{
					continue;
				}

				string axeName = string.Format("joystick00Axis{0:00}", (j + 1));
				
				if (Input.GetAxisRaw(axeName) > m_axisDetectionThreshold)
				{
					keyState.axeName_1 = axeName;
					keyState.direction_1 = 1;
					return keyState;
				}
				
				if (Input.GetAxisRaw(axeName) < -m_axisDetectionThreshold)
				{
					keyState.axeName_1 = axeName;
					keyState.direction_1 = -1;
					return keyState;
				}
			}
		}

		// Detect input on mouse scrollwheel
		if (Input.GetAxisRaw("mouseWheel") > m_axisDetectionThreshold)
		{
			keyState.axeName_1 = "mouseWheel";
			keyState.direction_1 = 1;
		}
		else if (Input.GetAxisRaw("mouseWheel") < -m_axisDetectionThreshold)
		{
			keyState.axeName_1 = "mouseWheel";
			keyState.direction_1 = -1;
		}

		return keyState;
	}

	/// Save user preference into a text file. Key states and deadzone values are stored.
	public void save(string filePathAndName)
	{
		StreamWriter outfile = null;
		// Any exception is swallowed, so the caller gets no signal and the file may be missing or
		// partly written.
		try
		{
			outfile = File.CreateText(filePathAndName);
			
			Dictionary<string, InputManager.KeyState> commands = m_inputManager.getAllKeyStates();
			foreach (var item in commands)
			{
				// One line per command: name;key1;key2;axis1;dir1;deadZone1;axis2;dir2;deadZone2.
				// Key codes are written as integers and floats in invariant culture, so the
				// decimal separator is always '.'. Command and axis names must not contain ';'.
				outfile.WriteLine(item.Key + ";" + (int)item.Value.keyCode_1 + ";" + (int)item.Value.keyCode_2 + ";" + item.Value.axeName_1 + ";" + item.Value.direction_1 + ";" + item.Value.deadZone_1.ToString(CultureInfo.InvariantCulture) + ";" + item.Value.axeName_2 + ";" + item.Value.direction_2 + ";" + item.Value.deadZone_2.ToString(CultureInfo.InvariantCulture));
			}
			
			outfile.Close();
		}
		catch (System.Exception)
		{
		}
		finally
		{
			if (outfile != null)
			{
				outfile.Close();
			}
		}
	}

	/// Load user preference from a text file.
	public void load(string filePathAndName)
	{
		StreamReader inFile = null;
		try
		{
			inFile = File.OpenText(filePathAndName);
			Dictionary<string, InputManager.KeyState> commands = m_inputManager.getAllKeyStates();
			
			// Lines are matched to commands by position in dictionary order. A line whose name
			// differs from the current command is read and skipped, so it is never applied to a
			// later command.
			foreach (var item in commands)
			{
				string line = inFile.ReadLine();
				// A shorter file stops loading early and leaves the remaining commands unchanged.
				if (line == null)
				{
					inFile.Close();
					return;
				}

				string[] readValues = line.Split(';');

				int index = 1;
				if (readValues[0] == item.Key)
				{
					// A parse error is swallowed. Earlier commands keep their loaded values and
					// the current one may be partly updated. Defaults are never touched, so
					// reset() still restores them.
					item.Value.keyCode_1 = (KeyCode)(int.Parse(readValues[index++]));
					item.Value.keyCode_2 = (KeyCode)(int.Parse(readValues[index++]));
					item.Value.axeName_1 = readValues[index++];
					item.Value.direction_1 = int.Parse(readValues[index++]);
					item.Value.deadZone_1 = float.Parse(readValues[index++], CultureInfo.InvariantCulture);
					item.Value.axeName_2 = readValues[index++];
					item.Value.direction_2 = int.Parse(readValues[index++]);
					item.Value.deadZone_2 = float.Parse(readValues[index], CultureInfo.InvariantCulture);
				}
			}
			
			inFile.Close();
		}
		catch (System.Exception)
		{
		}
		finally
		{
			if (inFile != null)
			{
				inFile.Close();
			}
		}
	}

	/// Reset to default key state values and dead zone values.
	public void reset()
	{
		Dictionary<string, InputManager.KeyState> commands = m_inputManager.getAllKeyStates();
		
		// Only bindings and dead zones are restored. The pressed flags and registerKeyPress are
		// left as they are.
		foreach (var item in commands)
		{
			item.Value.keyCode_1 = item.Value.defaultKeyCode_1;
			item.Value.keyCode_2 = item.Value.defaultKeyCode_2;
			item.Value.axeName_1 = item.Value.defaultAxeName_1;
			item.Value.direction_1 = item.Value.defaultDirection_1;
			item.Value.deadZone_1 = item.Value.defaultDeadZone_1;
			item.Value.axeName_2 = item.Value.defaultAxeName_2; 
			item.Value.direction_2 = item.Value.defaultDirection_2;
			item.Value.deadZone_2 = item.Value.defaultDeadZone_2; 
		}
	}

	/**
	 * @brief Display all available commands under the graphical editor.
	 * @param lineWidth Width of a line under the graphical editor.
	 * @param lineHeight Height of a line under the graphical editor. 
	 * @param commandNameWidth Width of the Command name under the graphical editor.
	 */
	protected void displayAllCommands(int lineWidth, int lineHeight, int commandNameWidth)
	{
		Dictionary<string, InputManager.KeyState> commands = m_inputManager.getAllKeyStates();

		int index = 0;
		foreach (var item in commands)
		{
			GUI.BeginGroup(new Rect(0.0f, lineHeight * index, lineWidth, lineHeight));

			GUI.Label(new Rect(
				0.0f,
				0.0f,
				commandNameWidth,
				lineHeight),
				item.Key,
				"commandNameLabel");

			m_inputManager.updateCommand(item.Key, inputChangeField(
				index,
				item.Value,
				new Rect(
					commandNameWidth,
					0.0f,
					lineWidth - commandNameWidth,
					lineHeight)));

			index++;

			GUI.EndGroup();
		}
	}
}
