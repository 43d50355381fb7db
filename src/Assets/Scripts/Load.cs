/*
 * Starts loading the configured scene and spawn index once started.
 */
using UnityEngine;

public class Load : MonoBehaviour
{
    public string m_sceneName = string.Empty;
    public int m_spawnIndex = 0;

    void Start()
    {
        SceneManager.load(m_sceneName, m_spawnIndex);
    }
}
