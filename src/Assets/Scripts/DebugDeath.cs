/*
 * Component holding an editable log string; its gizmo hook draws nothing.
 */
using UnityEngine;

public class DebugDeath : MonoBehaviour
{
    public string m_log = string.Empty;
    
    void OnDrawGizmos()
    {
    }
}
