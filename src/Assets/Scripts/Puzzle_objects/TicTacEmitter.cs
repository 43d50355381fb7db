/*
 * Lets TicTac charge a wave emitter from collected fragments. While it sits or sleeps, each update
 * in which getThrowEmitter reports true moves one picked-up fragment into a ring orbiting the
 * emitter. Once throws stop for a wait period, the ring collapses, and after a delay a WaveEmitter
 * is spawned whose duration equals the number of fragments used. update changes the counts and
 * state, then calls drawFragments to spawn and place the ring objects, while drawHUD shows the
 * picked-up fragments as a row of icons below the camera. update and drawHUD do nothing unless
 * m_isActive is set, and Start must run first because it creates the lists and caches the camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class TicTacEmitter : MonoBehaviour {

	public bool m_isActive;
	public GameObject m_emitterPrefab;
	public GameObject m_emitterFragmentPrefab;
	public GameObject m_emitterFragmentHUDPrefab;
	/// <summary>
	/// Cap on fragments in the ring; a throw with the ring full returns them all to the picked-up
	/// count.
	/// </summary>
	public int m_maximumUsedEmitterFragmentCount = 5;
	public float m_rotationSpeed = 30;
	public float m_radius = 0.75f;
	public float m_emissionDelay = 1;
	//HUD
	public int m_hudEmitterFragmentCount = 16;
	public float m_hudEmitterFragmentSpacing = 0.5f;
	/// <summary>
	/// Seconds with zero picked-up fragments, while TicTac has an emitter, before one fragment is
	/// given back.
	/// </summary>
	public float m_regenerateEmitterDuration = 60;
	/// <summary>
	/// Seconds without a throw, counted from the last one, before the ring is released.
	/// </summary>
	public float m_emitionWaitDuration = 1.5f;

	private int m_pickedUpEmitterFragmentCount;
	private int m_usedEmitterFragmentCount;
	private List<EmitterFragmentFollow> m_emitterFragments;
	private float m_currentAngle;
	private float m_emissionAge;
	private bool m_waitingForEmission;
	private float m_currentRadius;
	private Vector3 m_hudEmitterFragmentScale = Vector3.one;
	private List<GameObject> m_hudEmitterFragments;
	private CameraManager m_cameraManager;
	private GameObject m_cameraObject;
	private float m_lastUsedFragmentAge;

	private bool m_throwEmitterHold;
	private float m_lastThrowAge;

	private void Start() {
		m_emitterFragments = new List<EmitterFragmentFollow>(m_maximumUsedEmitterFragmentCount);
		m_emissionAge = m_emissionDelay;

		//Setup HUD
		m_hudEmitterFragments = new List<GameObject>();
		m_cameraManager = CameraManager.getInstance();
		m_cameraObject = m_cameraManager.getCameraObject();
		// Base icon scale, multiplied by the camera zoom factor in drawHUD.
		m_hudEmitterFragmentScale = m_emitterFragmentHUDPrefab.transform.localScale;
	}

	/// <summary>
	/// Accumulates Time.deltaTime, so it expects one call per frame.
	/// </summary>
	public void update() {
		if (m_isActive) {

			m_throwEmitterHold = TicTacManager.getInstance().getSubState() == TicTacSubStates.sitting ||
					TicTacManager.getInstance().getSubState() == TicTacSubStates.sleeping;

			// Regeneration runs only while no fragments are left; pickUpEmitterFragment resets the
			// timer.
			if (TicTacManager.getInstance().hasEmitter() && m_pickedUpEmitterFragmentCount == 0) {
				m_lastUsedFragmentAge += Time.deltaTime;
				if (m_lastUsedFragmentAge > m_regenerateEmitterDuration) {
					pickUpEmitterFragment();
				}
			}

			if (!m_waitingForEmission && m_throwEmitterHold) {
				//Pick Up Another Emitter
				if (TicTacManager.getInstance().getThrowEmitter()) {
					// Throws cycle the counts: with 3 picked up, 0 used and a max of 5, successive
					// throws give 2/1, 1/2, 0/3, then the next throw returns to 3/0.
					if (m_usedEmitterFragmentCount == m_maximumUsedEmitterFragmentCount || m_pickedUpEmitterFragmentCount <= 0) {
						m_pickedUpEmitterFragmentCount += m_usedEmitterFragmentCount;
						m_usedEmitterFragmentCount = 0;
					} else {
						m_pickedUpEmitterFragmentCount--;
						m_usedEmitterFragmentCount++;
					}

					// Each throw re-expands the ring and restarts the release wait.
					m_currentRadius = m_radius;
					m_lastThrowAge = 0;
				} else if (m_usedEmitterFragmentCount > 0) {//There are some Fragments to release
					m_lastThrowAge += Time.deltaTime;
					if(m_lastThrowAge > m_emitionWaitDuration) {
						if (TipTrigger.needGotItMessages()) {
							MessageSender.broadcastMessage(MessageType.gotItThrowEmitter);
						}
						// A radius of zero pulls the fragments into the centre while the emission
						// delay runs.
						m_currentRadius = 0;
						m_emissionAge = 0;
						m_waitingForEmission = true;
					}
				}
			} else if(m_waitingForEmission) {//If got released Fragmnets then make thier emission countdown
				m_emissionAge += Time.deltaTime;
				if (m_emissionAge >= m_emissionDelay) {
					GameObject goal = GameManager.getInstance().gameObject;
					GameObject emitter = Instantiate(m_emitterPrefab) as GameObject;
					emitter.transform.position = transform.position;
					emitter.transform.parent = goal.transform;
					WaveEmitter emitterComponent = emitter.GetComponent<WaveEmitter>();
					// The emitter lasts one unit per fragment used, so 3 fragments give a duration
					// of 3.
					emitterComponent.m_duration = m_usedEmitterFragmentCount;
					m_usedEmitterFragmentCount = 0;
					clearEmitterFragments();
					m_waitingForEmission = false;
				}
			} else {//If Fragments were droped but in the mean time they are not enough to test then put back thier count back to main count
				// Leaving the sit or sleep state before release refunds the ring's fragments.
				m_pickedUpEmitterFragmentCount += m_usedEmitterFragmentCount;
				m_usedEmitterFragmentCount = 0;
				clearEmitterFragments();
			}
			drawFragments();
        }
    }

	private void drawFragments() {
		m_currentAngle += m_rotationSpeed * Time.deltaTime;
		//Add new Fragments
		if (m_usedEmitterFragmentCount > 0) {
			GameObject goal = GameManager.getInstance().gameObject;
			// Creates only the missing entries; each fragment follows its own driver object, and
			// it is the driver that gets positioned.
			for (int i = m_emitterFragments.Count; i < m_usedEmitterFragmentCount; i++) {
				GameObject emitterFragment = Instantiate(m_emitterFragmentPrefab) as GameObject;
				emitterFragment.transform.parent = goal.transform;
				GameObject driver = new GameObject("driver");
				driver.transform.parent = goal.transform;
				emitterFragment.transform.position = new Vector3(transform.position.x, transform.position.y, - 1);
				emitterFragment.GetComponent<Follow>().m_objectToFollow = driver;
				m_emitterFragments.Add(new EmitterFragmentFollow(emitterFragment, driver));
			}
			// Spaces fragments evenly, so 4 fragments sit 90 degrees apart; sin for x and cos for
			// y puts angle 0 straight above the emitter.
			float addedAngle = 360f / m_emitterFragments.Count;
			for (int i = 0; i < m_emitterFragments.Count; i++) {
				float angle = Mathf.Deg2Rad * (i * addedAngle + m_currentAngle);
				if (m_emitterFragments[i].m_driver != null) {
					m_emitterFragments[i].m_driver.transform.position = transform.position + 
						new Vector3(Mathf.Sin(angle) * m_currentRadius,Mathf.Cos(angle) * m_currentRadius, -1);
				} else {
					// A destroyed driver abandons the whole ring and cancels any pending emission.
					m_emitterFragments.Clear();
					m_usedEmitterFragmentCount = 0;
					m_waitingForEmission = false;
					break;
				}
			}
		} else {
			clearEmitterFragments();
		}
	}

	public void drawHUD() {
		if (m_isActive) {
			
			if(m_throwEmitterHold) {//If we are able to get more fragements then show HUD
				// Trims icons down to the picked-up count before any are added.
				while(m_hudEmitterFragments.Count > m_pickedUpEmitterFragmentCount) {
					Destroy(m_hudEmitterFragments[m_hudEmitterFragments.Count - 1]);
					m_hudEmitterFragments.RemoveAt(m_hudEmitterFragments.Count - 1);
				}
				for (int i = 0; i < m_hudEmitterFragmentCount && i < m_pickedUpEmitterFragmentCount; i++) {
					if (m_hudEmitterFragments.Count < m_hudEmitterFragmentCount &&
						m_hudEmitterFragments.Count < m_pickedUpEmitterFragmentCount) {
						m_hudEmitterFragments.Add(Instantiate(m_emitterFragmentHUDPrefab) as GameObject);
					}
					// Keeps the HUD the same size on screen: an orthographic size twice m_size
					// gives a factor of 2.
					float scalingFactor = m_cameraObject.camera.orthographicSize / m_cameraManager.m_size;
					// The row is centred on all m_hudEmitterFragmentCount slots: with 16 slots and
					// 0.5 spacing, slot 0 sits at -3.75 and slot 15 at 3.75, 3 units below the
					// camera and offset 3 in z.
					m_hudEmitterFragments[i].transform.position = m_cameraObject.transform.position +
						new Vector3(i * m_hudEmitterFragmentSpacing - (m_hudEmitterFragmentCount - 1) * 0.5f *
						m_hudEmitterFragmentSpacing, - 3, 0) * scalingFactor + new Vector3(0, 0, 3);
					m_hudEmitterFragments[i].transform.localScale = new Vector3(
						m_hudEmitterFragmentScale.x * scalingFactor,
						m_hudEmitterFragmentScale.y * scalingFactor,
						1);
				}
			} else {//Clear HUD
				if (m_hudEmitterFragments.Count > 0) {
					for (int i = 0; i < m_hudEmitterFragments.Count; i++) {
						Destroy(m_hudEmitterFragments[i]);
					}
					m_hudEmitterFragments.Clear();
				}
			}
		}
	}

	
	private void clearEmitterFragments() {
		for (int i = 0; i < m_emitterFragments.Count; i++) {
			Destroy(m_emitterFragments[i].m_emitterFragment);
			Destroy(m_emitterFragments[i].m_driver);
		}
		m_emitterFragments.Clear();
	}

	public void pickUpEmitterFragment() {
		m_pickedUpEmitterFragmentCount++;
		m_lastUsedFragmentAge = 0;
	}

	/// <summary>
	/// Decrements the picked-up count, never below zero.
	/// </summary>
	public void removeEmitter() {
		if (m_pickedUpEmitterFragmentCount > 0) {
			m_pickedUpEmitterFragmentCount--;
		}
	}

	public void activate(bool activate){
		m_isActive = activate;
	}

	public bool isActive(){
		return m_isActive;
	}

	public int getFragmentsCount(){
		return m_pickedUpEmitterFragmentCount;
	}

	/// <summary>
	/// Sets the count directly with no clamping; drawHUD adjusts the icons on its next call.
	/// </summary>
	public void setFragmentsCount(int fragmentCount){
		m_pickedUpEmitterFragmentCount = fragmentCount;
	}

	/// <summary>
	/// Pairs a visible fragment with the driver object its Follow component tracks;
	/// clearEmitterFragments destroys both.
	/// </summary>
	private class EmitterFragmentFollow {

		public GameObject m_emitterFragment;
		public GameObject m_driver;

		public EmitterFragmentFollow(GameObject emitterFragment, GameObject driver) {
			m_emitterFragment = emitterFragment;
			m_driver = driver;
		}
	}
}
