using System.Collections.Generic;

using UnityEngine;

/**
 * @brief This class permits to manage user keyboard input. Using naming pattern avoid to address keycode directly. 
 */
public class InputManager
{
	/// Simple class to store the state of keys.
	public class KeyState
	{
		/// <summary>
		/// Slot 1 is the primary binding and slot 2 the secondary one. The default* fields hold the
		/// values that reset() restores. A slot reads as an axis when its direction is non-zero;
		/// otherwise it reads as a key when its keyCode is not None.
		/// </summary>
		public string defaultAxeName_1 = string.Empty;
		public KeyCode defaultKeyCode_1;
		public float defaultDeadZone_1 = 0.1f;
		public string axeName_1 = string.Empty;
		public KeyCode keyCode_1;
		public float deadZone_1 = 0.1f;
		public bool registerKeyPress_1 = true;

		public string defaultAxeName_2 = string.Empty;
		public KeyCode defaultKeyCode_2;
		public float defaultDeadZone_2 = 0.1f;
		public string axeName_2 = string.Empty;
		public KeyCode keyCode_2;
		public float deadZone_2 = 0.1f;
		public bool registerKeyPress_2 = true;

		/// <summary>
		/// The sign picks which half of the axis counts: positive keeps only values above zero,
		/// negative only values below zero. Zero means the slot has no axis.
		/// </summary>
		public int defaultDirection_1;
		public int direction_1;
		public int defaultDirection_2;
		public int direction_2;

		/// <summary>
		/// These flags and axisValue are recomputed by InputManager.update() at most once per
		/// distinct Time.time.
		/// </summary>
		public bool justPressed;
		public bool pressed;
		public bool released;
		public float axisValue;

		/// <summary>
		/// Leaves both key codes at None, both directions at 0 and dead zones at 0.1. updateCommand
		/// treats such a state as "change no binding".
		/// </summary>
		public KeyState() {}

		/// Constructor for a keyboard key state.
		public KeyState(KeyCode keyCode_1, KeyCode keyCode_2 = KeyCode.None)
		{
			defaultKeyCode_1 = keyCode_1;
			this.keyCode_1 = keyCode_1;
			defaultKeyCode_2 = keyCode_2;
			this.keyCode_2 = keyCode_2;
		}

		/// Constructor for an axis key state on a joystick.
		public KeyState(string axeName_1, int direction_1, bool registerKeyPress_1, string axeName_2 = "", int direction_2 = 0, bool registerKeyPress_2 = true)
		{
			defaultAxeName_1 = axeName_1;
			defaultDirection_1 = direction_1;
			this.axeName_1 = axeName_1;
			this.direction_1 = direction_1;
			this.registerKeyPress_1 = registerKeyPress_1;

			defaultAxeName_2 = axeName_2;
			defaultDirection_2 = direction_2;
			this.axeName_2 = axeName_2;
			this.direction_2 = direction_2;
			this.registerKeyPress_2 = registerKeyPress_2;
		}

		/// Constructor for an axis key state on a joystick (primary key) plus a keyboard key (secondary key).
		public KeyState(string axeName, int direction, bool registerKeyPress, KeyCode keyCode)
		{
			defaultAxeName_1 = axeName;
			defaultDirection_1 = direction;
			axeName_1 = axeName;
			direction_1 = direction;
			registerKeyPress_1 = registerKeyPress;

			defaultKeyCode_2 = keyCode;
			keyCode_2 = keyCode;
		}

		/// Constructor for a keyboard key (primary key) plus an axis key on a joystick (secondary key).
		public KeyState(KeyCode keyCode, string axeName, int direction, bool registerKeyPress)
		{
			defaultKeyCode_1 = keyCode;
			keyCode_1 = keyCode;

			defaultAxeName_2 = axeName;
			defaultDirection_2 = direction;
			axeName_2 = axeName;
			direction_2 = direction;
			registerKeyPress_2 = registerKeyPress;
		}
	}

	/// <summary>
	/// Created on the first getInstance() call and then shared by every caller.
	/// </summary>
	private static InputManager m_instance = null;

	/**
	 * @brief Constructor for InputManager. Private to prevent unwanted instances.
	 */
	private InputManager() {}

	/**
	 * @brief Get the current instance of the InputManager. Use this method to acces the InputManager instance.
	 * @return The current instance of the InputManager.
	 */
	public static InputManager getInstance()
	{
		if (m_instance == null)
		{
			m_instance = new InputManager();
		}

		return m_instance;
	}


	// Class member implementation
	private bool m_lastInputWasWithAJoystick;

	/// <summary>
	/// Iteration order of this dictionary is the line order that save() writes and load() expects.
	/// </summary>
	public Dictionary<string, KeyState> m_commands = new Dictionary<string, KeyState>();

	/// <summary>
	/// Time.time is never negative, so the first query always runs a full update.
	/// </summary>
	private float m_lastUpdateTime = -1.0f;

	/// Create a keyboard key command.
	public void createCommand(string commandName, KeyCode keyCode_1, KeyCode keyCode_2 = KeyCode.None)
	{
		// A duplicate name is ignored: the first registration and its defaults are kept.
		if (!m_commands.ContainsKey(commandName))
		{
			m_commands.Add(commandName, new KeyState(keyCode_1, keyCode_2));
		}
	}

	/// Create an axis based command on a joystick.
	public void createCommand(string commandName, string axeName_1, int direction_1, bool registerKeyPress_1, string axeName_2 = "", int direction_2 = 0, bool registerKeyPress_2 = true)
	{
		if (!m_commands.ContainsKey(commandName))
		{
			m_commands.Add(commandName, new KeyState(axeName_1, direction_1, registerKeyPress_1, axeName_2, direction_2, registerKeyPress_2));
		}
	}

	/// Create an axis based command (primary key) on a joystick and a keyboard key command (secondary key).
	public void createCommand(string commandName, string axeName, int direction, bool registerKeyPress, KeyCode keyCode)
	{
		if (!m_commands.ContainsKey(commandName))
		{
			m_commands.Add(commandName, new KeyState(axeName, direction, registerKeyPress, keyCode));
		}
	}

	/// Create a keyboard key command (primary key) and an axis based command (secondary key) on a joystick.
	public void createCommand(string commandName, KeyCode keyCode, string axeName, int direction, bool registerKeyPress = true)
	{
		if (!m_commands.ContainsKey(commandName))
		{
			m_commands.Add(commandName, new KeyState(keyCode, axeName, direction, registerKeyPress));
		}
	}

	/// Set the default dead zone of the command's axis, its secondary key.
	public void setDefaultDeadZone(string commandName, float deadZone)
	{
		// Targets slot 2 only; use setDefaultDeadZone_1 for the primary slot.
		setDefaultDeadZone_2(commandName, deadZone);
	}

	public void setDefaultDeadZone_1(string commandName, float deadZone)
	{
		if (m_commands.ContainsKey(commandName))
		{
			// Sets both the default and the current value, so reset() keeps this dead zone. The
			// setDeadZone_* methods change only the current value.
			m_commands[commandName].defaultDeadZone_1 = deadZone;
			m_commands[commandName].deadZone_1 = deadZone;
		}
	}

	public void setDeadZone_1(string commandName, float deadZone)
	{
		if (m_commands.ContainsKey(commandName))
		{
			m_commands[commandName].deadZone_1 = deadZone;
		}
	}

	public void setDefaultDeadZone_2(string commandName, float deadZone)
	{
		if (m_commands.ContainsKey(commandName))
		{
			m_commands[commandName].defaultDeadZone_2 = deadZone;
			m_commands[commandName].deadZone_2 = deadZone;
		}
	}

	public void setDeadZone_2(string commandName, float deadZone)
	{
		if (m_commands.ContainsKey(commandName))
		{
			m_commands[commandName].deadZone_2 = deadZone;
		}
	}

	/// <summary>
	/// At most one binding changes per call, tried in order keyCode_1, keyCode_2, direction_1,
	/// direction_2. Binding a key clears that slot's axis and binding an axis clears its key, so a
	/// slot never holds both. If every key is None and every direction is 0, only dead zones are
	/// copied.
	/// </summary>
	public void updateCommand(string commandName, KeyState keyState)
	{
		if (m_commands.ContainsKey(commandName))
		{
			if (keyState.keyCode_1 != KeyCode.None)
			{
				m_commands[commandName].keyCode_1 = keyState.keyCode_1;
				m_commands[commandName].axeName_1 = string.Empty;
				m_commands[commandName].direction_1 = 0;
			}
			else if (keyState.keyCode_2 != KeyCode.None)
			{
				m_commands[commandName].keyCode_2 = keyState.keyCode_2;
				m_commands[commandName].axeName_2 = string.Empty;
				m_commands[commandName].direction_2 = 0;
			}
			else if (keyState.direction_1 != 0)
			{
				m_commands[commandName].axeName_1 = keyState.axeName_1;
				m_commands[commandName].direction_1 = keyState.direction_1;
				m_commands[commandName].keyCode_1 = KeyCode.None;
			}
			else if (keyState.direction_2 != 0)
			{
				m_commands[commandName].axeName_2 = keyState.axeName_2;
				m_commands[commandName].direction_2 = keyState.direction_2;
				m_commands[commandName].keyCode_2 = KeyCode.None;
			}

			// Dead zones are copied for every slot that is an axis after the change. A freshly
			// bound axis therefore takes keyState's own dead zone, which is 0.1 for a state built
			// with the empty constructor.
			if (m_commands[commandName].direction_1 != 0)
			{
				m_commands[commandName].deadZone_1 = keyState.deadZone_1;
			}

			if (m_commands[commandName].direction_2 != 0)
			{
				m_commands[commandName].deadZone_2 = keyState.deadZone_2;
			}
		}
	}

	/// Get keyboard key state or joystick axis input.
	public KeyState getKeyState(string commandName)
	{
		// Like the other name-based getters, this throws KeyNotFoundException for a name never
		// passed to createCommand.
		update();

		return m_commands[commandName];
	}

	public Dictionary<string, KeyState> getAllKeyStates()
	{
		update();

		return m_commands;
	}

	/// Get information if key has been pressed for during the current game loop.
	public bool isJustPressed(string commandName)
	{
		update();

		return m_commands[commandName].justPressed;
	}

	/// Get information if key has been pressed for during the current game loop.
	public bool isJustPressed(KeyCode keyCode)
	{
		// The KeyCode overloads query Unity directly and bypass the command table and update().
		return Input.GetKeyDown(keyCode);
	}

	/// Get status of key, pressed since at least one game loop.
	public bool isPressed(string commandName)
	{
		update();

		return m_commands[commandName].pressed;
	}

	/// Get status of key, pressed since at least one game loop.
	public bool isPressed(KeyCode keyCode)
	{
		return Input.GetKey(keyCode);
	}

	/// Get information if key has been released for during the current game loop.
	public bool isJustReleased(string commandName)
	{
		update();

		return m_commands[commandName].released;
	}

	/// Get information if key has been released for during the current game loop.
	public bool isJustReleased(KeyCode keyCode)
	{
		return Input.GetKeyUp(keyCode);
	}

	/// Get axis value for command.
	public float getAxisValue(string commandName)
	{
		update();

		return m_commands[commandName].axisValue;
	}

	/// Get the tracked mouse position.
	public Vector2 getMousePosition()
	{
		return Input.mousePosition;
	}

	/// Return true if the last user input was with a joystick. This information is only relevant at the moment a command is pressed, just pressed or released.
	public bool useAJoystick()
	{
		update();

		return m_lastInputWasWithAJoystick;
	}

	// Update the state of call keys once per sequence of game loop.
	private void update()
	{
		// Time.time stays the same within a frame, so many queries in one frame share one update.
		// justPressed and released stay true for that whole frame.
		if (m_lastUpdateTime != Time.time)
		{
			// Update time stamp
			m_lastUpdateTime = Time.time;

			// Default information is a mouse or keyboard event
			bool commandHasBeenPressed = false;
			bool commandHasBeenPressedWithAJoystick = false;

			// Walk through all command keys
			foreach (KeyValuePair<string, KeyState> command in m_commands)
			{
				KeyState keyState = command.Value;

				bool keyHasBeenPressed = false;
				float currentAxisValue = 0.0f;

				// First, detect a key event for this command
				if (keyState.keyCode_1 != KeyCode.None)
				{
					keyHasBeenPressed = Input.GetKey(keyState.keyCode_1);
					// Relies on Unity's KeyCode order, in which every joystick button code comes
					// at or after JoystickButton0.
					if (keyHasBeenPressed && keyState.keyCode_1 >= KeyCode.JoystickButton0)
					{
						commandHasBeenPressedWithAJoystick = true;
					}
				}

				// The secondary key is polled only when the primary key is not held.
				if (keyState.keyCode_2 != KeyCode.None && !keyHasBeenPressed)
				{
					keyHasBeenPressed = Input.GetKey(keyState.keyCode_2);
					if (keyHasBeenPressed && keyState.keyCode_2 >= KeyCode.JoystickButton0)
					{
						commandHasBeenPressedWithAJoystick = true;
					}
				}

				// The dead zone is applied before the direction filter. With deadZone 0.1, a raw
				// value of 0.05 becomes 0. A raw value of -0.5 also becomes 0 when the direction
				// is +1.
				if (keyState.direction_1 != 0)
				{
					currentAxisValue = Input.GetAxisRaw(keyState.axeName_1);
					if (Mathf.Abs(currentAxisValue) < keyState.deadZone_1)
					{
						currentAxisValue = 0.0f;
					}
					
					if (keyState.direction_1 > 0 && currentAxisValue < 0.0f)
					{
						currentAxisValue = 0.0f;
					}
					else if (keyState.direction_1 < 0 && currentAxisValue > 0.0f)
					{
						currentAxisValue = 0.0f;
					}
				}

				// The secondary axis is read only when the primary axis gave nothing.
				if (keyState.direction_2 != 0 && currentAxisValue == 0.0f)
				{
					currentAxisValue = Input.GetAxisRaw(keyState.axeName_2);
					if (Mathf.Abs(currentAxisValue) < keyState.deadZone_2)
					{
						currentAxisValue = 0.0f;
					}
					
					if (keyState.direction_2 > 0 && currentAxisValue < 0.0f)
					{
						currentAxisValue = 0.0f;
					}
					else if (keyState.direction_2 < 0 && currentAxisValue > 0.0f)
					{
						currentAxisValue = 0.0f;
					}
				}

				if (!keyHasBeenPressed && currentAxisValue != 0.0f)
				{
					// Either axis slot's flag lets axis movement count as a press, whichever axis
					// produced the value.
					if ((keyState.direction_1 != 0 && keyState.registerKeyPress_1) || (keyState.direction_2 != 0 && keyState.registerKeyPress_2))
					{
						keyHasBeenPressed = true;
						commandHasBeenPressedWithAJoystick = true;
					}
				}

				// And now calculate key state
				if (!keyHasBeenPressed)
				{
					// released is true only on the first update after a hold ends, and justPressed
					// only on the first update of a hold.
					if (keyState.pressed)
					{
						keyState.released = true;
					}
					else
					{
						keyState.released = false;
					}

					keyState.justPressed = false;
					keyState.pressed = false;
				}
				else
				{
					if (!keyState.pressed)
					{
						keyState.justPressed = true;
					}
					else
					{
						keyState.justPressed = false;
					}

					keyState.pressed = true;	
					keyState.released = false;
				}

				// Stored as a magnitude. With direction -1, a raw value of -0.6 gives 0.6.
				keyState.axisValue = Mathf.Abs(currentAxisValue);

				// Update command pressed information
				if (!commandHasBeenPressed)
				{
					if (keyHasBeenPressed)
					{
						commandHasBeenPressed = true;
					}
				}
			}

			// Update input method
			if (commandHasBeenPressed)
			{
				// When no command is held, the joystick flag keeps its previous value.
				if (commandHasBeenPressedWithAJoystick)
				{
					m_lastInputWasWithAJoystick = true;
				}
				else
				{
					m_lastInputWasWithAJoystick = false;
				}
			}
		}
	}
}
