/*
 * Fades sets of music tracks in or out through SoundManager when the configured message types
 * arrive, each track using its own transition duration.
 */
using UnityEngine;

public class MusicTrigger : Trigger
{
	public MusicTrigger.Parameters[] m_fadeInTracks = null;
	public MessageType m_fadeInMessage;
	
	public MusicTrigger.Parameters[] m_fadeOutTracks = null;
	public MessageType m_fadeOutMessage;

	// Use this for initialization
	void Start ()
	{
		// A listener is added only for a non-null array; an empty array still registers, and its
		// callback then loops zero times.
		if ( m_fadeInTracks != null )
		{
			registerForMessage( m_fadeInMessage, new MessageCallback( fadeIn ));
		}
		if ( m_fadeOutTracks != null )
		{
			registerForMessage( m_fadeOutMessage, new MessageCallback( fadeOut ));
		}
	}
	
	private void fadeIn()
	{
		for ( int i = 0; i < m_fadeInTracks.Length; ++i)
		{			
			SoundManager.getInstance().fadeInTrack( m_fadeInTracks[i].m_trackNumber, m_fadeInTracks[i].m_transitionDuration );
		}
	}
	
	private void fadeOut()
	{
		for ( int i = 0; i < m_fadeOutTracks.Length; ++i)
		{
			SoundManager.getInstance().fadeOutTrack( m_fadeOutTracks[i].m_trackNumber, m_fadeOutTracks[i].m_transitionDuration );
		}
	}
	
	/// <summary>
	/// Serializable so each track number and duration pair can be set per entry in the inspector.
	/// </summary>
	[System.Serializable]
	public class Parameters
	{
		public int m_trackNumber;
		public float m_transitionDuration;
	}
	
}
