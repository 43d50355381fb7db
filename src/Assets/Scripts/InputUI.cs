/*
 * Shows InputManagerGUIHelper's command list in a scroll view centred on screen, with two buttons
 * below it: one restores default bindings, the other saves them to inputs.cfg and flags that the
 * screen should close. GameManager initializes and disables it; the owner polls getMustHide and
 * clears the flag with resetMustHide.
 */
using UnityEngine;


public class InputUI : InputManagerGUIHelper
{
    public int m_width = 500;
    public int m_height = 500;
    public int m_commandNameWidth = 100;
    public int m_rowHeight = 40;

    public Rect m_viewRectangle = new Rect(0f, 0f, 500f, 500f);

    public bool m_centerHorizontal = true;
    public bool m_centerVertical = true;

    public Rect m_buttonsRectangle = new Rect(0f, 0f, 200f, 30f);

    // Position of the mouse wheel

    private Vector2 mScrollPosition = Vector2.zero;

    private bool m_UIInitialized;
    private bool m_mustHide;
    
    void Start()
    {
        initializeUI();
    }

    /// <summary>
    /// Runs the helper's initialize once and widens the view by 16 units; the guard matters because
    /// both GameManager and Start call it.
    /// </summary>
    public void initializeUI()
    {
        if (!m_UIInitialized)
        {
            initialize();

            m_viewRectangle.width += 16f;

            m_UIInitialized = true;
        }
    }

    void Update()
    {
        update();
    }

    void OnGUI()
    {
        // Center the "viewRectangle" horizontally
        
        if (m_centerHorizontal)
        {
            // On a 1920×1080 screen with the widened 516 width, x = 960 - 258 = 702.
            m_viewRectangle.x = Screen.width / 2 - m_viewRectangle.width / 2f;
        }
        
        // Center the "viewRectangle" vertically

        if (m_centerVertical)
        {
            // Centres the view and the button strip together: with a 30-high strip, y = 540 - (864
            // + 30) / 2 = 93.
            m_viewRectangle.y = Screen.height / 2 - (Screen.height * 0.8f + m_buttonsRectangle.height) / 2f;
        }

        m_viewRectangle.height = Screen.height * 0.8f;
        
        // Buttons sit under the view's bottom-right corner: in the example above, x = 702 + 516 -
        // 200 = 1018 and y = 93 + 864 = 957.
        m_buttonsRectangle.x = m_viewRectangle.xMax - m_buttonsRectangle.width;
        m_buttonsRectangle.y = m_viewRectangle.yMax;

        // Define the style
        
        GUI.skin = m_skin;

        // Display the commands
        
        mScrollPosition = GUI.BeginScrollView(m_viewRectangle, mScrollPosition, new Rect(0, 0, m_width, m_height));

        GUI.BeginGroup(new Rect(0, 0, m_width, m_height));
        
        displayAllCommands(m_width, m_rowHeight, m_commandNameWidth);
        
        GUI.EndGroup();
        
        GUI.EndScrollView ();

        // Buttons
        
        GUI.BeginGroup(m_buttonsRectangle);

        if (GUI.Button(new Rect(0, 0, m_buttonsRectangle.width / 2f, m_buttonsRectangle.height), Localisation.getInstance().getLine("default")))
        {
            reset();
        }
        if (GUI.Button(new Rect(m_buttonsRectangle.width / 2f, 0f, m_buttonsRectangle.width / 2f, m_buttonsRectangle.height), Localisation.getInstance().getLine("back")))
        {
            // Saves the bindings to inputs.cfg in the base directory and only raises the flag;
            // this component does not disable itself.
            save(GameManager.getInstance().getBaseDirectory() + "inputs.cfg");
            m_mustHide = true;
        }
        GUI.EndGroup();

        // Reset the GUI skin
        
        GUI.skin = null;
    }

    public bool getMustHide()
    {
        return m_mustHide;
    }

    public void resetMustHide()
    {
        m_mustHide = false;
    }
}
