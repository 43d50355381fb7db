/*
 * Composites the output of three cameras that each render into a screen-sized render texture. The
 * base image is blitted through the distortion material, with the distortion buffer bound, into a
 * working buffer. That result is then blitted through the overlay material, with the overlay
 * buffer bound, to the screen. Buffers are created in Start. When OnRenderImage sees that the
 * screen size no longer matches, Update rebuilds them.
 */
using UnityEngine;

public class CameraPostProcess : MonoBehaviour
{
    public GameObject m_baseCamera;
    private RenderTexture m_baseBuffer;

    public GameObject m_distortionCamera;
    private RenderTexture m_distortionBuffer;
    public Material m_distortion;

    public GameObject m_overlayCamera;
    private RenderTexture m_overlayBuffer;
    public Material m_overlay;

    private RenderTexture m_workingBuffer;

    private bool m_isInitialized = false;

    void Start()
    {
        initializeBuffers();
    }

    void OnDestroy() {
        Destroy(m_baseBuffer);
        Destroy(m_distortionBuffer);
        Destroy(m_overlayBuffer);
        Destroy(m_workingBuffer);
    }

    void Update() {
        if (!m_isInitialized) {
            initializeBuffers();
        }
    }

    public void initializeBuffers() {
        float aspect = (float)Screen.width / (float)Screen.height;

        // Existing buffers are released and destroyed before being replaced. Each camera's aspect
        // is refreshed only on this rebuild path.
        if (m_baseBuffer != null) {
             m_baseBuffer.Release();
             Destroy(m_baseBuffer);
             m_baseBuffer = null;
             m_baseCamera.GetComponent<Camera>().aspect = aspect;
        }

        if (m_distortionBuffer != null) {
             m_distortionBuffer.Release();
             Destroy(m_distortionBuffer);
             m_distortionBuffer = null;
             m_distortionCamera.GetComponent<Camera>().aspect = aspect;
        }

        if (m_overlayBuffer != null) {
            m_overlayBuffer.Release();
            Destroy(m_overlayBuffer);
            m_overlayBuffer = null;
            m_overlayCamera.GetComponent<Camera>().aspect = aspect;
        }

        if (m_workingBuffer != null) {
            m_workingBuffer.Release();
            Destroy(m_workingBuffer);
            m_workingBuffer = null;
        }

        // Buffers have a 24-bit depth buffer and point filtering, so pixels are sampled without
        // bilinear blending.
        m_baseBuffer = new RenderTexture(Screen.width, Screen.height, 24);
		m_baseBuffer.filterMode = FilterMode.Point;
        m_baseCamera.GetComponent<Camera>().targetTexture = m_baseBuffer;

        m_distortionBuffer = new RenderTexture(Screen.width, Screen.height, 24);
		m_distortionBuffer.filterMode = FilterMode.Point;
        m_distortionCamera.GetComponent<Camera>().targetTexture = m_distortionBuffer;

        m_overlayBuffer = new RenderTexture(Screen.width, Screen.height, 24);
		m_overlayBuffer.filterMode = FilterMode.Point;
        m_overlayCamera.GetComponent<Camera>().targetTexture = m_overlayBuffer;

        // No camera renders into this buffer; it only holds the result between the two passes.
        m_workingBuffer = new RenderTexture(Screen.width, Screen.height, 24);
		m_workingBuffer.filterMode = FilterMode.Point;

        m_isInitialized = true;
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination) {
        m_distortion.SetTexture("_distortionBuffer", m_distortionBuffer);
        Graphics.Blit(m_baseBuffer, m_workingBuffer, m_distortion);

        m_overlay.SetTexture("_overlayBuffer", m_overlayBuffer);
        // Blitting to a null destination writes to the screen.
        Graphics.Blit(m_workingBuffer, null, m_overlay);

        // Checked after drawing; Update rebuilds the buffers on the next frame.
        if (Screen.width != m_baseBuffer.width || Screen.height != m_baseBuffer.height) {
            m_isInitialized = false;
        }
    }
}
