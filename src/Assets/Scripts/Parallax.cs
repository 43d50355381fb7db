/*
 * Shifts layer objects around this anchor, scaled per layer, according to how far the camera or
 * the player is from the anchor, which gives a parallax effect. Update moves the layers unless
 * they are locked. With m_lockWhenAligned, the layers lock once the point of view comes within
 * m_alignementBias of the anchor, and parallaxAligned is sent through the MessageSender channels.
 * aligneAndLock snaps every layer onto the anchor directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class Parallax : MessageSender
{
    [System.Serializable]
    public class ParallaxLayer
    {
        public GameObject m_gameObject = null;
        public Vector2 m_offset = Vector2.zero;
    }

    public enum PointOfView { player, camera };
    
    public List<ParallaxLayer> m_layers = null;
    public Vector2 m_maximumOffsetAtDistance = new Vector2(10, 0);
    public PointOfView m_relativeTo = PointOfView.camera;
    public bool m_locked = false;
    public bool m_lockWhenAligned = false;
    public GameObject m_debugPointOfViewObject = null;
    public float m_alignementBias = 0.005f;

    private GameObject m_pointOfViewObject = null;
    private bool m_isAligned = false;

    // Use this for initialization
    void Start()
    {
        // The point of view is chosen once, at Start; changing m_relativeTo later has no effect.
        switch(m_relativeTo)
        {
            case PointOfView.player:
                m_pointOfViewObject = TicTacManager.getInstance().gameObject;
                break;

            case PointOfView.camera:
                m_pointOfViewObject = CameraManager.getInstance().gameObject;
                break;
        }
        
    }
    
    // Update is called once per frame
    void Update()
    {
        if(m_locked == false)
        {
            moveLayers(m_pointOfViewObject);
        }

        // Reads the flag set by the moveLayers call just above, so locking happens on the same
        // frame the alignment is detected.
        if(m_lockWhenAligned)
        {
            if(isAligned())
            {
                m_locked = true;
            }
        }
    }

    void moveLayers(GameObject pointOfViewObject)
    {
        // Compute the offset, relative to the maximum at the distance of 10
        // (A value of 1 is the maximum possible offset, 0 means no offset)
        Vector3 offset = transform.position - pointOfViewObject.transform.position;
        // The fraction is |offset| / maximum clamped to 0..1: with a maximum of 10, an offset of 5
        // gives 0.5 and an offset of 15 gives 1. A maximum of zero, as in the default y, turns any
        // nonzero offset into infinity, which clamps to 1.
        float xOffset = offset.x != 0.0f ? Mathf.Clamp01(Mathf.Abs(offset.x / m_maximumOffsetAtDistance.x)) : 0.0f;
        float yOffset = offset.y != 0.0f ? Mathf.Clamp01(Mathf.Abs(offset.y / m_maximumOffsetAtDistance.y)) : 0.0f;

        m_isAligned = false;
        // While the viewpoint stays within the bias on both axes, the layers snap to the anchor
        // and the message is sent on every call, not just once.
        if(m_lockWhenAligned && xOffset < m_alignementBias && yOffset < m_alignementBias)
        {
            m_isAligned = true;
            xOffset = yOffset = 0.0f;
            sendMessage(MessageType.parallaxAligned);
        }

        // Then adapt it to each object's offset relatively to its distance to the camera
        // (If the object is coplanar to the camera, then the offset is the same)
        foreach(ParallaxLayer i in m_layers)
        {
            Vector3 position = transform.position;
            
            if(offset.x != 0.0f)
            {
                // offset.x / |offset.x| is the sign of the offset. Example: with a viewpoint 5
                // units left of the anchor, a maximum of 10 and a layer offset of 2, the layer
                // ends up 1 unit right of the anchor.
                position.x = transform.position.x + (offset.x / Mathf.Abs(offset.x)) * xOffset * i.m_offset.x;
            }

            if(offset.y != 0.0f)
            {
                position.y = transform.position.y + (offset.y / Mathf.Abs(offset.y)) * yOffset * i.m_offset.y;
            }

            // Each layer keeps its own depth; only x and y are driven.
            position.z = i.m_gameObject.transform.position.z;
            i.m_gameObject.transform.position = position;
        }
    }

    public bool isAligned()
    {
        return m_isAligned;
    }

    public void aligneAndLock()
    {
        m_isAligned = true;
        m_locked = true;
        foreach(ParallaxLayer i in m_layers)
        {
            Vector3 position = transform.position;
            position.z = i.m_gameObject.transform.position.z;
            i.m_gameObject.transform.position = position;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.1f, 1.0f, 0.0f, 0.5f);
        Gizmos.DrawSphere(transform.position, 0.1f);

        Gizmos.color = Color.red;

        float screenHalfHeight = 3.5f;
        float screenHalfWidth = m_maximumOffsetAtDistance.x + 4.0f + screenHalfHeight * 16.0f / 9.0f;
        Gizmos.DrawWireCube(transform.position + new Vector3(0.0f, 0.75f, 0.0f), new Vector3(screenHalfWidth * 2, 5.5f + screenHalfHeight * 2.0f, 1.0f));
        if(m_layers != null)
        {
            foreach(ParallaxLayer i in m_layers)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawWireCube(transform.position + new Vector3(0.0f, 0.75f, 0.0f), new Vector3((screenHalfWidth + Mathf.Abs(i.m_offset.x)) * 2, 5.5f + screenHalfHeight * 2.0f + 2.5f/m_maximumOffsetAtDistance.y * i.m_offset.y * 2));
            }
        }

        if(m_debugPointOfViewObject != null)
        {
            // Drawing gizmos also moves the layers in the editor, previewing them against the
            // debug object. Without one, the anchor itself is used, which gives zero offset and
            // places every layer on the anchor.
            moveLayers(m_debugPointOfViewObject);
        }
        else
        {
            moveLayers(gameObject);
        }  
    }
}
