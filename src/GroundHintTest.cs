/*
 * Composites three camera views each frame. Start points three cameras at screen-sized render
 * textures with a 24-bit depth buffer. OnRenderImage binds the second and third textures as
 * "_alpha" and "_wave1" on m_combine, then blits the first through it to the screen. OnDestroy
 * releases the textures.
 */
using UnityEngine;

public class GroundHintTest : MonoBehaviour {
	
	public GameObject 	m_camera1;
	public RenderTexture m_rt1;
	public GameObject 	m_camera2;
	public RenderTexture m_rt2;
	public GameObject 	m_camera3;
	public RenderTexture m_rt3;
	
	public Material		m_combine;
	
	// Use this for initialization
	void Start () {
		
		m_rt1 = new RenderTexture(Screen.width, Screen.height, 24);
		m_camera1.GetComponent<Camera>().targetTexture = m_rt1;
		
		m_rt2 = new RenderTexture(Screen.width, Screen.height, 24);
		m_camera2.GetComponent<Camera>().targetTexture = m_rt2;
		
		m_rt3 = new RenderTexture(Screen.width, Screen.height, 24);
		m_camera3.GetComponent<Camera>().targetTexture = m_rt3;
	}
	
	void OnDestroy () {
		Destroy(m_rt1);
		Destroy(m_rt2);
		Destroy(m_rt3);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		
		m_combine.SetTexture("_alpha", m_rt2);
		m_combine.SetTexture("_wave1", m_rt3);
		
        Graphics.Blit(m_rt1, null, m_combine);
    }
}
