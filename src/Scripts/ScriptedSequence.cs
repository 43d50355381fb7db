/*
 * Plays an ordered list of stages on TicTacManager once m_start fires: each stage sets a substate
 * and, if it has an end position, moves TicTac linearly from the stage start to that position over
 * its duration. Update moves to the next stage when the age exceeds the duration, sending that
 * stage's end messages and carrying leftover time forward. After the last stage, control goes back
 * to TicTacManager with m_endState and m_endSubState; scriptedSequenceNone stops the sequence
 * early.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScriptedSequence : MessageSender {
	
	[System.Serializable]
	public class ScriptStage {
		public GameObject			startPosition;
		public GameObject			endPosition;
		public TicTacSubStates		animation;
		public float 				duration;
		public bool					moveToTheGround;
		public List<MessageType>	endMessages = new List<MessageType>();
	}
	
	public Message			m_start;
	public ScriptStage[]	m_stages;
	public TicTacSubStates	m_endSubState;
	public TicTacStates		m_endState = TicTacStates.onGround;

	private bool			m_started;
	private float			m_currentStageAge;
	private int				m_currentStage;
	private Vector3			m_stageStartPosition = Vector3.zero;

	private TicTacManager	m_ticTacManager;

	private void Start() {
		m_ticTacManager = TicTacManager.getInstance();
		m_start.register(startSequence);
		MessageSender.listenToMessage(MessageType.scriptedSequenceNone, stopSequence);
	}

	private void OnDestroy() {
		m_start.unregister();
		MessageSender.stopListeningToMessage(MessageType.scriptedSequenceNone, stopSequence);
	}

	private void Update() {
		if (m_started == true) {
			// A stage ends once its age strictly exceeds its duration.
			if (m_currentStageAge > m_stages[m_currentStage].duration) {
				if (m_stages[m_currentStage].endMessages.Count > 0) {
					foreach (MessageType messageType in m_stages[m_currentStage].endMessages) {
						sendMessage (messageType);
					}
				}
				if (m_stages[m_currentStage].moveToTheGround == true) {
					m_ticTacManager.moveToTheGround();
				}
				if (m_currentStage < m_stages.Length - 1) {
					// Leftover time carries over: duration 1.0 and age 1.03 start the next stage
					// at 0.03.
					m_currentStageAge -= m_stages[m_currentStage].duration;
					// The next stage starts where this stage ended, or from TicTac's current
					// position; its own startPosition is only read when it has no end position.
					if (m_stages[m_currentStage + 1].endPosition != null) {
						if (m_stages[m_currentStage].endPosition != null) {
							m_stageStartPosition = m_stages[m_currentStage].endPosition.transform.position;
						}
						else {
							m_stageStartPosition = TicTacManager.getInstance().transform.position;
						}
					}
					else if (m_stages[m_currentStage + 1].startPosition != null) {
						m_stageStartPosition = m_stages[m_currentStage + 1].startPosition.transform.position;
					}
					m_currentStage ++;
					m_ticTacManager.setSubState(m_stages[m_currentStage].animation);
				}
				else {
					m_started = false;
					m_ticTacManager.scriptedSequenceEnded(m_endState, m_endSubState);
					sendMessage (MessageType.scriptedSequenceEnd);
				}
			}
			// Also runs in the frame the last stage ends, where the ratio clamps to 1 and TicTac
			// lands on the final end position.
			if (m_stages[m_currentStage].endPosition != null) {
				float lerpRatio = 1.0f;
				// A zero duration would divide by zero, so it jumps straight to the end. Example:
				// age 0.5 of duration 2 gives ratio 0.25.
				if (m_stages[m_currentStage].duration != 0.0f) {
					lerpRatio = Mathf.Clamp01(m_currentStageAge / m_stages[m_currentStage].duration);
				}
				m_ticTacManager.teleportTo(m_stageStartPosition * (1.0f - lerpRatio) +
				                           m_stages[m_currentStage].endPosition.transform.position * lerpRatio);
			}
			m_currentStageAge += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Needs at least one stage; calling it again restarts from stage 0.
	/// </summary>
	public void startSequence() {
		m_started = true;
		m_currentStage = 0;
		m_currentStageAge = 0.0f;
		if (m_stages[m_currentStage].startPosition != null) {
			m_stageStartPosition = m_stages[m_currentStage].startPosition.transform.position;
		}
		else {
			m_stageStartPosition = TicTacManager.getInstance().transform.position;
		}
		TicTacManager.getInstance().scriptedSequenceStarted();
		TicTacManager.getInstance().setSubState(m_stages[m_currentStage].animation);
		sendMessage (MessageType.scriptedSequenceStart);
	}

	private void stopSequence() {
		// Acts only while running, so scriptedSequenceEnd is not sent twice.
		if (m_started == true) {
			m_started = false;
			m_ticTacManager.scriptedSequenceEnded(m_endState, m_endSubState);
			sendMessage (MessageType.scriptedSequenceEnd);
		}
	}

	public void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.position, 0.5f);		
	}

	public bool isStarted () {
		return m_started;
	}
}
