/*
 * Switches the game window between normal, fullscreen and borderless modes. setupWindow stores the
 * target size and, for borderless, requests a windowed resolution and raises a flag. The next
 * Update then rewrites the foreground window's style through user32 and resizes it to the stored
 * size. Awake stores a static reference that other code reaches through getInstance.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;

public class BorderlessWindow : MonoBehaviour
{
    // Variables
    private bool m_mustRemoveBorder = false;
    private bool m_isBorderless = false;
    private int m_width;
    private int m_height;

    const UInt32 SWP_SHOWWINDOW = 0x0040;
    const int GWL_STYLE = -16;
    const int WS_BORDER = 1;

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr SetWindowLong(IntPtr hwnd, int _nIndex, int dwNewLong);

    [DllImport("user32.dll", CharSet = CharSet.Auto,
    ExactSpelling = true)]
    private static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter,
    int X, int Y, int cx, int cy, uint uFlags);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern IntPtr GetForegroundWindow();

    private static BorderlessWindow ms_instance = null;

    void Awake()
    {
        ms_instance = this;
    }
	
    public static BorderlessWindow getInstance()
    {
        return ms_instance;
    }

    void Update()
    {
        if (m_mustRemoveBorder == true)
        {
            // Both calls act on whichever window is in the foreground at that moment and use the
            // stored width and height. The flag is then cleared, so this runs once per request.
            SetWindowLong(GetForegroundWindow(), GWL_STYLE, WS_BORDER);
            SetWindowPos(GetForegroundWindow(), 0, 0, 0, m_width, m_height, SWP_SHOWWINDOW);

            m_mustRemoveBorder = false;
            m_isBorderless = true;
        }
    }

    public void setupWindow(int width, int height, bool fullScreen, bool borderless)
    {
        m_width = width;
        m_height = height;

        if (borderless == true)
        {
            // Nothing happens when the window is already borderless at the same size. A borderless
            // request at a new size resets the resolution windowed and reapplies the style.
            if (m_isBorderless == false || width != Screen.width || height != Screen.height)
            {
                Screen.SetResolution(width, height, false);
                m_mustRemoveBorder = true;
            }
        }
        else if (width != Screen.width || height != Screen.height || fullScreen != Screen.fullScreen)
        {
            Screen.SetResolution(width, height, fullScreen);
            // Going back to a normal or fullscreen mode clears both borderless flags, so a later
            // borderless request always reapplies the style.
            m_mustRemoveBorder = false;
            m_isBorderless = false;
        }
    }

    public bool isBorderless()
    {
        return (m_isBorderless);
    }
}
