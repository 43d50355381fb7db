/*
 * Makes this object's camera render with m_replacementShader, keyed on the alwaysVisible shader
 * tag.
 */
using UnityEngine;

public class CameraOverlay : MonoBehaviour
{
    public Shader m_replacementShader;

    void Start()
    {
        GetComponent<Camera>().SetReplacementShader(m_replacementShader, "alwaysVisible");
    }
}
