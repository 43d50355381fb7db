/*
 * Gives each fragment its own material sharing one texture and mask, with a rising _alphaValue per
 * fragment, and destroys those materials when the component goes away.
 */
using UnityEngine;
using System.Collections.Generic;

public class SouvenirPuzzle : MonoBehaviour
{
	public List<GameObject> m_fragments = null;
	public Texture2D m_texture = null;
	public Texture2D m_mask = null;
	public float m_alphaStep = 16.0f;

	private List<Material> m_materials = new List<Material>();
	
	void Start()
	{
		for(int fragmentIndex = 0; fragmentIndex < m_fragments.Count; fragmentIndex ++)
		{
			Material newMaterial = m_fragments[fragmentIndex].renderer.material;
			m_materials.Add(newMaterial);
			newMaterial.SetTexture("_diffuse", m_texture);
			newMaterial.SetTexture("_mask", m_mask);
			// Steps by fragment order: with 16, fragments get 16, 32, 48 and so on.
			newMaterial.SetFloat("_alphaValue", m_alphaStep * (fragmentIndex + 1));
		}
	}
	
	void OnDestroy()
	{
		for(int fragmentIndex = 0; fragmentIndex < m_materials.Count; fragmentIndex ++)
		{
			Destroy(m_materials[fragmentIndex]);
		}
		m_materials.Clear();
	}
}
