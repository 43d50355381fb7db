/*
 * Manages music tracks and spawned sound objects as a singleton. Start gives each music track its
 * own looping AudioSource on the camera object, starting silent with a ten-second fade-in. Update
 * reads globalVolume and musicVolume from config.cfg each frame, applies the first to
 * AudioListener, and derives each track's volume from its fade progress. createSound and
 * removeSound instantiate and destroy sound prefabs and keep them in a list.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    private static SoundManager m_instance = null;

    [System.Serializable]
    public class MusicTrack
    {
        public AudioClip m_audioClip;
        
        [HideInInspector]
        public AudioSource m_audioSource;
        
        /// <summary>
        /// Full volume of the track, before the music volume setting scales it.
        /// </summary>
        public float m_volume = 0.25f;
        [HideInInspector]
        public float m_transitionAge = 0f;
        /// <summary>
        /// Either m_volume (fading in or held) or 0 (fading out); Update only checks whether it
        /// equals m_volume.
        /// </summary>
        [HideInInspector]
        public float m_targetVolume = 0f;
        
        [HideInInspector]
        public float m_transitionDuration = 1f;
    }

    public List<MusicTrack> m_musics = new List<MusicTrack>();
    List<GameObject> m_sounds = new List<GameObject>();

    private float m_globalVolume = 1f;
    private float m_musicVolume = 1f;
    
    void Awake()
    {
        m_instance = this;  
    }
    
    public static SoundManager getInstance()
    {
        return m_instance;
    }

    void Start()
    {
        GameObject cameraObject = CameraManager.getInstance().getCameraObject();

        for (int i = 0; i < m_musics.Count; i++)
        {
            MusicTrack track = m_musics[i];
            track.m_audioSource = cameraObject.AddComponent<AudioSource>();
            track.m_audioSource.clip = track.m_audioClip;
            track.m_audioSource.volume = 0f;
            track.m_audioSource.loop = true;
            track.m_audioSource.Play();

            // The source volume was just set to 0, so fadeInTrack accepts the fade.
            fadeInTrack(i, 10f);
        }
    }

    void Update()
    {
        float newGlobalVolume = GameData.getInstance().getFloat("config.cfg", "game", "globalVolume");
        float newMusicVolume = GameData.getInstance().getFloat("config.cfg", "game", "musicVolume");

        if (m_globalVolume != newGlobalVolume)
        {
            m_globalVolume = newGlobalVolume;
            AudioListener.volume = newGlobalVolume;
        }

        if (m_musicVolume != newMusicVolume)
        {
            m_musicVolume = newMusicVolume;
        }

        foreach (MusicTrack track in m_musics)
        {
            track.m_transitionAge += Time.deltaTime;

            if (track.m_targetVolume == track.m_volume)
            {
                // Example: volume 0.25, music volume 0.5, 5 seconds into a 10-second fade-in gives
                // 0.25 × 0.5 × 0.5 = 0.0625; once the age passes the duration the ratio clamps to
                // 1 and the track holds at 0.125.
                track.m_audioSource.volume = track.m_volume * Mathf.Clamp01(track.m_transitionAge / track.m_transitionDuration) * m_musicVolume;
            }
            else
            {
                // Fading out mirrors this and reaches exactly 0 once the age passes the duration.
                track.m_audioSource.volume = track.m_volume * (1f - Mathf.Clamp01(track.m_transitionAge / track.m_transitionDuration)) * m_musicVolume;
            }
        }
    }

    // Create a sound and attach it to the specified parent
    
    public GameObject createSound(GameObject prefab, GameObject parent = null)
    {
        GameObject sound = UnityEngine.Object.Instantiate(prefab) as GameObject;
        m_sounds.Add(sound);
        
        if (parent != null)
        {
            sound.transform.parent = parent.transform;
            sound.transform.localPosition = Vector3.zero;
        }

        return sound;
    }

    // Create a sound, place it to the specified position and attach it to the specified parent if not null

    public GameObject createSound(GameObject prefab, Vector3 position, GameObject parent = null)
    {
        GameObject sound = createSound(prefab, parent);

        // Set after parenting, so the given world position replaces the zero local position.
        sound.transform.position = position;

        return sound;
    }

    // Remove a sound from the manager, destroy its game object
    
    public void removeSound(GameObject sound, bool destroyGameObject = true)
    {
        m_sounds.Remove(sound);

        // With destroyGameObject false, the object is only dropped from the list and left alive.
        if (destroyGameObject)
        {
            UnityEngine.Object.Destroy(sound);
            sound = null;
        }
    }

    // Return true if the sound is managed by this manager
    
    public bool contains(GameObject sound)
    {
        return m_sounds.Contains(sound);
    }

    public void fadeInTrack(int trackNumber, float transitionDuration = 1f)
    {
        MusicTrack track = m_musics[trackNumber];
        
        // Ignored unless the source is silent, such as when Start sets up a track or after a
        // fade-out has finished.
        if (track.m_audioSource.volume == 0f)
        {
            track.m_targetVolume = track.m_volume;
            track.m_transitionAge = 0f;
            track.m_transitionDuration = transitionDuration;
        }
    }

    public void fadeOutTrack(int trackNumber, float transitionDuration = 1f)
    {
        MusicTrack track = m_musics[trackNumber];

        if (track.m_audioSource.volume - track.m_volume * m_musicVolume < 0.001f)
        {
            // Fade out from the level the track has reached, not from full volume
            float level = track.m_targetVolume == track.m_volume ? Mathf.Clamp01(track.m_transitionAge / track.m_transitionDuration) : 1f - Mathf.Clamp01(track.m_transitionAge / track.m_transitionDuration);
            track.m_targetVolume = 0f;
            // Example: a track halfway through a fade-in (level 0.5), faded out over 2 seconds,
            // gets age 1, so Update's 1 - 1/2 = 0.5 continues at the same volume.
            track.m_transitionAge = transitionDuration * (1f - level);
            track.m_transitionDuration = transitionDuration;
        }
    }
    
    public void pauseTrack(int trackNumber)
    {
        m_musics[trackNumber].m_audioSource.Pause();
    }

    public void playTrack(int trackNumber)
    {
        m_musics[trackNumber].m_audioSource.Play();
    }

    /// <summary>
    /// These act on the AudioSources only; fade state is left untouched.
    /// </summary>
    public void pauseAllTrack()
    {
        for (int i = 0; i < m_musics.Count; i++)
        {
            m_musics[i].m_audioSource.Pause();
        }
    }

    public void playAllTrack()
    {
        for (int i = 0; i < m_musics.Count; i++)
        {
            m_musics[i].m_audioSource.Play();
        }
    }

    public void pause()
    {
        pauseAllTrack();
    }

    public void play()
    {
        playAllTrack();
    }
}
