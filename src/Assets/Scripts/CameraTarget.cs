/*
 * Makes its own object the camera's focus when any of the listed messages fires, or on its first
 * frame, and can also change the camera size and freeze player camera control. Other messages hand
 * the focus back to TicTac or the butterfly. Start registers the callbacks for all three message
 * lists and OnDestroy unregisters them, so none of the lists may be null.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraTarget : MonoBehaviour
{
    public bool m_setOnStart = false;
    public bool m_forceDefaultSize = false;
    public bool m_forceSleepSize = false;
    public bool m_arbitrarySize = false;
    public float m_size = 4.0f;
    public bool m_preventCameraMovements = false;
    public bool m_isPuzzle = false;
    public List<Message> m_setAsTarget = null;
    public List<Message> m_clearToTicTac = null;
    public List<Message> m_clearToButterfly = null;

    private CameraManager m_cameraManager = null;
    private bool m_firstFrame = true;

    void Start()
    {
        m_cameraManager = CameraManager.getInstance();

        foreach(Message message in m_setAsTarget)
        {
            message.register(setAsTarget);
        }

        foreach(Message message in m_clearToTicTac)
        {
            message.register(clearTargetToTicTac);
        }

        foreach(Message message in m_clearToButterfly)
        {
            message.register(clearTargetToButterfly);
        }
    }

    void OnDestroy()
    {
        foreach(Message message in m_setAsTarget)
        {
            message.unregister();
        }

        foreach(Message message in m_clearToTicTac)
        {
            message.unregister();
        }

        foreach(Message message in m_clearToButterfly)
        {
            message.unregister();
        }
    }

    void Update()
    {
        // Done on the first Update rather than in Start, so it runs after Start has fetched
        // m_cameraManager and after the Start calls of the other objects loaded with the scene.
        if(m_firstFrame && m_setOnStart)
        {
            setAsTarget();
            m_firstFrame = false;
        }
    }

    void setAsTarget()
    {
        // Puzzle targets are skipped unless puzzleCameraHelp is on in config.cfg; non-puzzle
        // targets always apply.
        if(!m_isPuzzle || GameData.getInstance().getBool("config.cfg", "game", "puzzleCameraHelp"))
        {
            m_cameraManager.setTargetObject(gameObject, 0.75f);

            // Only one size mode applies, checked in the order default, sleep, arbitrary; with
            // none of them set, the camera size stays as it is.
            if(m_forceDefaultSize)
            {
                m_cameraManager.forceDefaultSize(true, false);
            }
            else if(m_forceSleepSize)
            {
                m_cameraManager.forceSleepSize(true, false);
            }
            else if(m_arbitrarySize)
            {
                m_cameraManager.setArbitrarySize(m_size, 0.5f);
            }

            if(m_preventCameraMovements)
            {
                m_cameraManager.preventPlayerCameraMovement();
            }
        }
    }

    void clearTargetToTicTac()
    {
        m_cameraManager.setTargetToTicTac();
        // Both clear paths turn player camera movement back on, which undoes
        // m_preventCameraMovements from setAsTarget.
        m_cameraManager.allowPlayerCameraMovement();
    }

    void clearTargetToButterfly()
    {
        m_cameraManager.setTargetToButterfly();
        m_cameraManager.allowPlayerCameraMovement();
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0.75f, 0.5f);
        Gizmos.DrawCube(transform.position, new Vector3(0.25f, 0.25f, 0.25f));
    }

}
