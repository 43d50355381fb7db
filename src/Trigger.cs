/*
 * Turns the collider's trigger events into triggerEnter, triggerStay and triggerExit messages,
 * sent only for Tic Tac's own object. setupTrigger forces the collider on and into trigger mode.
 */
using UnityEngine;

public class Trigger : MessageSender
{
	// Makes sure the collider fires its trigger events
	public void setupTrigger()
	{
		collider.enabled = true;
		collider.isTrigger = true;
	}
	
	// Only Tic Tac's entries count
	void OnTriggerEnter(Collider other)
	{
		if (isTicTac(other))
		{
			sendMessage(MessageType.triggerEnter);
		}
	}
	
	void OnTriggerStay(Collider other)
	{
		if (isTicTac(other))
		{
			sendMessage(MessageType.triggerStay);
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (isTicTac(other))
		{
			sendMessage(MessageType.triggerExit);
		}
	}
	
	private bool isTicTac(Collider other)
	{
		// False while no TicTacManager instance exists.
		return TicTacManager.getInstance() != null && other.gameObject == TicTacManager.getInstance().gameObject;
	}
}
