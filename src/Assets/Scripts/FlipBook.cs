/*
 * Describes a sprite sheet laid out as a grid of frames and computes the UV size and UV offset of
 * one frame.
 */
using UnityEngine;

[System.Serializable]
public class FlipBook
{
    public string m_name = "None";
    public Texture m_diffuse;
    public bool m_loops = false;
    public int m_columnCount = 1;
    public int m_rowCount = 1;
    public int m_frameCount = 1;
    public float m_duration = 1;

    public Vector2 getFrameSize()
    {
        return new Vector2(1.0f / m_columnCount, 1.0f / m_rowCount);
    }

    public Vector2 getFrameOffset(int column, int row)
    {
        // The offset is the frame size times the cell index: with 4 columns and 2 rows, column 2
        // and row 1 give (0.5, 0.5).
        Vector2 offset = getFrameSize();
        offset.x *= column;
        offset.y *= row;
        return offset;
    }
}
