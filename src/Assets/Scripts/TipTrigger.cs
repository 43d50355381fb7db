/*
 * Shows its tip when the trigger reports an enter and hides it for good once m_gotItMessage
 * arrives while the tip waits. A static count of waiting tips, changed by setWaiting only on a
 * real change, lets needGotItMessages tell whether any tip is still waiting. OnDestroy removes
 * this trigger's share of that count.
 */
using UnityEngine;

public class TipTrigger : Trigger
{
	public Tip				m_tip = null;
	public MessageType		m_gotItMessage = MessageType.gotItLeftRight;

	private bool			m_isWaiting = false;
	private bool			m_gotIt = false;

	private static int		ms_waitingTipsCount = 0;

	// True while a displayed tip waits for the player to do what it shows
	public static bool needGotItMessages()
	{
		return ms_waitingTipsCount > 0;
	}

	private void Start()
	{
		setupTrigger();
		registerForMessage(MessageType.triggerEnter, display);
		MessageSender.listenToMessage(m_gotItMessage, gotIt);
	}

	private void OnDestroy()
	{
		MessageSender.stopListeningToMessage(m_gotItMessage, gotIt);
		setWaiting(false);
	}

	private void display()
	{
		if (!m_gotIt)
		{
			m_tip.display();
			m_tip.transform.position = TicTacManager.getInstance().transform.position + m_tip.getPositionOffset();
			setWaiting(true);
		}
	}

	private void gotIt()
	{
		if (m_isWaiting)
		{
			m_tip.hide();
			m_gotIt = true;
			setWaiting(false);
		}
	}

	private void setWaiting(bool waiting)
	{
		if (waiting != m_isWaiting)
		{
			ms_waitingTipsCount += (waiting ? 1 : -1);
			m_isWaiting = waiting;
		}
	}
}
