/*
 * Plays flipbook animations by moving the "_diffuse" texture offset and scale on every material of
 * the renderer. Start maps each FlipBook name to its index and forces the first one. Update waits
 * out m_startDelay, advances time unless steps are manual, wraps or clamps at the end and
 * recomputes the frame. Lookups go by name, so an unknown name fails when the missing Hashtable
 * entry is cast to int.
 */
using UnityEngine;
using System.Collections;

public class SpriteAnimation : MonoBehaviour {
	
	public float		m_startDelay;
	
	// Behaviour
	public FlipBook[] 	m_animations;
	
	public bool			m_halfPixelOffsetFix = true;
	
	// Private
	private Hashtable	m_nameToIndex = new Hashtable();
	private float 		m_elapsedTime;
	private string		m_currentAnimation;
	private float		m_elapsedTimeSinceStartPlaying;
	private bool		m_reversed;
	private bool		m_manualSteps;
	private float 		m_smallTimeOffset = 0.0001f;
	private float 		m_startAge;
	/// <summary>
	/// Guards against a second run when initialize() calls Start before Unity does.
	/// </summary>
	private bool		m_initialized;
	private Material[]	m_materials;
	
	
	void Start() {
		
		if (m_initialized == false) {
			// Reading renderer.materials yields per-object material instances, which OnDestroy
			// destroys.
			m_materials = renderer.materials;
			
			for (int i = 0; i < m_animations.Length; ++i) {
				// Hashtable.Add throws on a duplicate animation name.
				m_nameToIndex.Add(m_animations[i].m_name, i);	
			}
			
			setCurrentAnimation(m_animations[0].m_name, true, false, 0.0f, false);
			
			m_initialized = true;
		}
	}
	
	void OnDestroy() {
		
		if (m_initialized == true) {
			for (int i = 0; i < m_materials.Length; ++i) {
				Destroy(m_materials[i]);
			}
			
			m_materials = null;
		}
	}
	
	public void initialize() {
		
		Start();
	}
	
	void Update () {
		
		if (m_startAge >= m_startDelay) {
		
			if (m_manualSteps == false) {
				m_elapsedTime 					+= Time.deltaTime;
				m_elapsedTimeSinceStartPlaying 	+= Time.deltaTime;
			}
			
			// Advance
			FlipBook animation = m_animations[(int)m_nameToIndex[m_currentAnimation]];
			
			if (m_elapsedTime >= animation.m_duration) {
				if (animation.m_loops == true) {
					m_elapsedTime 					-= animation.m_duration;
					// Pulled back on each wrap. For a non-looping animation it keeps growing past
					// m_duration, which is what isCurrentAnimationFinished tests.
					m_elapsedTimeSinceStartPlaying 	= m_elapsedTime;
				}
				else {
					// Kept just under m_duration so the frame index lands on the last frame rather
					// than one past it.
					m_elapsedTime = animation.m_duration - m_smallTimeOffset;
				}
			}

			updateTextureOffset();
		}
		else {
			m_startAge += Time.deltaTime;
		}
	}
	
	private void updateTextureOffset() {
		
		FlipBook animation 	= m_animations[(int)m_nameToIndex[m_currentAnimation]];
		int 	index 		= 0;
		
		if (m_reversed == false) {
			// Example: duration 1, 8 frames and elapsed 0.5 give index 4; with 4 columns that is
			// row 1, column 0.
			index 	= (int)((m_elapsedTime / animation.m_duration) * animation.m_frameCount);
		}
		else {
			index 	= (int)((1.0f-m_elapsedTime / animation.m_duration) * animation.m_frameCount);
		}
		
		// Reached in reverse at elapsed 0 or forward at exactly m_duration; this clamps it to the
		// last frame.
		if (index == animation.m_frameCount) {
			index--;	
		}
		
		int row 		= index/animation.m_columnCount;
		int column 		= index - (row*animation.m_columnCount);
		Vector2 offset 	= animation.getFrameOffset(column,row);
		offset.x 		= Mathf.Clamp01(offset.x);
		offset.y 		= Mathf.Clamp01(offset.y);
		
		foreach(Material m in m_materials) {
			m.SetTextureOffset("_diffuse", offset);
		}
	}
	
	public void setCurrentAnimation(string name, bool force = false, bool reversed = false, float animationPositionPercentage = 0.0f, bool manualSteps = false) {
		
		m_reversed 		= reversed;
		m_manualSteps 	= manualSteps;
		
		// Without force, re-selecting the current animation only updates the reversed and
		// manual-step flags and keeps its position.
		if (force == true || m_currentAnimation != name) {
			m_currentAnimation = name;
			FlipBook animation = m_animations[(int)m_nameToIndex[name]];
			
			m_elapsedTime = m_elapsedTimeSinceStartPlaying = animation.m_duration * animationPositionPercentage;
			
			foreach(Material m in m_materials) {				
				m.SetTexture("_diffuse", animation.m_diffuse);
				// The half-pixel fix shrinks each frame's scale by half a texel so sampling stays
				// inside the frame.
				m.SetTextureScale("_diffuse", animation.getFrameSize() - (m_halfPixelOffsetFix ? new Vector2(0.5f/animation.m_diffuse.width, 0.5f/animation.m_diffuse.height) : Vector2.zero));
			}
			
			updateTextureOffset();
		}
	}
	
	public FlipBook getCurrentAnimation() {
		
		return m_animations[(int)m_nameToIndex[m_currentAnimation]];
	}
	
	public int getCurrentFrameIndex() {
		
		FlipBook animation 	= m_animations[(int)m_nameToIndex[m_currentAnimation]];
		// Unlike updateTextureOffset, this count is 1-based, so the result runs from 1 to
		// m_frameCount.
		int 	index 		= 1;
		
		if (m_reversed == false) {
			index 	= index + (int)((m_elapsedTime / animation.m_duration) * animation.m_frameCount);
		}
		else {
			index 	= index + (int)((1.0f-m_elapsedTime / animation.m_duration) * animation.m_frameCount);
		}
		
		if (index > animation.m_frameCount) {
			index--;
		}
		
		return index;
	}
	
	public string getCurrentAnimationName() {
		return m_currentAnimation;
	}
	
	public float getAnimationDuration(string animationName) {
		
		return m_animations[(int)m_nameToIndex[animationName]].m_duration;
	}
	
	public bool isCurrentAnimationFinished() {
		
		return m_elapsedTimeSinceStartPlaying >= m_animations[(int)m_nameToIndex[m_currentAnimation]].m_duration;
	}
	
	public float getElapsedTimeSinceStartPlaying() {
		
		return m_elapsedTimeSinceStartPlaying;
	}
	
	public void setAnimationDuration(string animationName, float duration) {
		
		m_animations[(int)m_nameToIndex[animationName]].m_duration = duration;
	}
	
	public float getCurrentAnimationPercentage() {
		
		return m_elapsedTime / getCurrentAnimation().m_duration;
	}
}
