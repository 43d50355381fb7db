/*
 * Throws rock objects along an aim direction and keeps a fixed-size list of live rocks. An
 * external caller runs update each frame: it advances the throw timer and, when the manager
 * reports a throw, spawns a rock with a velocity scaled by intensity. Once the list is full, each
 * new throw removes the oldest rock. If that rock has settled on ground, a ghost is left in its
 * place, up to a capped ring of ghosts. Messages toggle whether throwing is allowed, and clear
 * resets both lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class TicTacThrow : MonoBehaviour
{
  public GameObject   m_rockPrefab = null;
  public GameObject   m_rockGhostPrefab = null;
  public int          m_rockCount = 3;
  public float        m_fireRate = 0.5f;
  public float        m_rockCoolDownDuration = 1.5f;
  public float        m_maximumThrowSpeed = 10.0f;
  public float        m_throwRadiusScreenPercentage = 0.8f;

  public bool         m_isAllowedToThrowRocks = true;
  public AnimationCurve m_throwForceCurve = new AnimationCurve();

  public int          m_maximumStaticRock = 50;
  /// <summary>
  /// Live rocks in throw order, so index 0 is always the oldest.
  /// </summary>
  List<GameObject>    m_rocks; 
  float               m_timeSinceLastThrow = 0.0f;
  Vector2             m_throwDirection = Vector2.zero;

  /// <summary>
  /// Ghost rocks reused as a ring buffer once m_maximumStaticRock are spawned; m_currentStaticRock
  /// is the next slot.
  /// </summary>
  List<GameObject>    m_staticRocks;
  int                 m_currentStaticRock = 0;

  Camera              m_cameraComponent = null;
  TicTacManager       m_ticTacManager = null;

  /// ////////////
  // singleton //
  /// ////////////
  private static TicTacThrow ms_instance = null;

  void Awake()
  {
    // The most recent instance to wake replaces any earlier one.
    ms_instance = this;
  }

  public static TicTacThrow getInstance()
  {
    return ms_instance;
  }

  // Use this for initialization
  void Start ()
  {
    m_rocks = new List<GameObject>();
    m_staticRocks = new List<GameObject>();
    // Runs in Start, after every scene object's Awake, so the other singletons are already
    // registered.
    m_cameraComponent = CameraManager.getInstance().getCameraObject().GetComponent<Camera>();
    m_ticTacManager = TicTacManager.getInstance();

    MessageSender.listenToMessage( MessageType.allowToThrowRocks, allowToThrowRocks );

    MessageSender.listenToMessage( MessageType.preventToThrowRocks, preventToThrowRocks );
  }

  void OnDestroy()
  {
    // Handlers are removed here so the message system keeps no reference to a destroyed component.
    MessageSender.stopListeningToMessage( MessageType.allowToThrowRocks, allowToThrowRocks );

    MessageSender.stopListeningToMessage( MessageType.preventToThrowRocks, preventToThrowRocks );
  }

  void allowToThrowRocks()
  {
    m_isAllowedToThrowRocks = true;
  }

  void preventToThrowRocks()
  {
    m_isAllowedToThrowRocks = false;
  }

  /// <summary>
  /// The lowercase name means Unity does not call this by itself; the owner must call it once per
  /// frame.
  /// </summary>
  public void update()
  {
    m_timeSinceLastThrow += Time.deltaTime;
    throwRock();
  }

  void throwRock()
  {
    bool wantsToThrow = m_ticTacManager.getThrow();
    Vector2 mousePosition = m_ticTacManager.getMousePosition();
    float intensity = 1.0f;

    if ( wantsToThrow )
    {
      m_throwDirection = m_ticTacManager.getAim();

      // With a pad, the aim vector is used as is; with a mouse, an aim shorter than 1 falls back
      // to the cursor offset from the thrower on screen.
      if ( GameManager.getInstance().isUsingPad() == false )
      {
        if ( m_throwDirection.magnitude < 1.0f )
        {
          // only used when under padding threshold
          m_throwDirection = ( mousePosition - (Vector2)m_cameraComponent.WorldToScreenPoint( transform.position ) );

          if ( GameData.getInstance().getBool("config.cfg", "game", "useThrowIntensity") == true )
          {
            float strengthRadius = 0.0f;

            if ( Screen.height < Screen.width )
              strengthRadius = ( Screen.height * m_throwRadiusScreenPercentage * 0.5f );
            else
              strengthRadius = ( Screen.width * m_throwRadiusScreenPercentage * 0.5f );

            // Uses the cursor's distance relative to a circle sized by the smaller screen side.
            // For example, on 1920x1080 with 0.8, the radius is 432 px, so a cursor 216 px away
            // gives intensity 0.5. Farther away it caps at 1.
            intensity = Mathf.Min( m_throwDirection.magnitude / strengthRadius, 1.0f );
          }
        }
      }
      else
      {
        if ( GameData.getInstance().getBool("config.cfg", "game", "useThrowIntensity") == true )
        {
          // Intensity comes from the stick hold time over padFireSensitivity, clamped to 0..1 and
          // shaped by the curve.
          intensity = m_throwForceCurve.Evaluate( Mathf.Clamp01(m_ticTacManager.getRightStickMovementDuration() / GameData.getInstance().getFloat("config.cfg", "game", "padFireSensitivity")) );
        }
      }

      m_throwDirection.Normalize();

      // The sign of localScale.x sets which side the rock spawns on. The ledge state flips it, and
      // climbing uses the throw's horizontal sign.
      Vector3 offset = new Vector3( transform.localScale.x * 0.2f, 0.0F, 0.0f );

      switch( TicTacManager.getInstance().getState() )
      {
        case TicTacStates.onLedge:
          offset = new Vector3( transform.localScale.x * -0.2F, 0.0F, 0.0f );
          break;

        case TicTacStates.climbing:
          offset = new Vector3( Mathf.Sign(m_throwDirection.x) * 0.2F, 0.0F, 0.0f );
          break;
      }
      
      GameObject rock = (GameObject)Instantiate( m_rockPrefab );
      rock.transform.position = transform.position + offset;
      // For example, with intensity 0.5 and a maximum speed of 10, the rock leaves at speed 5
      // along the normalized direction.
      rock.rigidbody.velocity = m_throwDirection * intensity * m_maximumThrowSpeed;
      rock.GetComponent<Rock>().addThrowTrail();

      if ( m_ticTacManager.isInVoid() == true )
        rock.collider.enabled = false;

      if ( TipTrigger.needGotItMessages() == true )
      {
        MessageSender.broadcastMessage( MessageType.gotItThrowRock );
      }

      if ( m_rocks.Count == m_rockCount )
      {
        GameObject removedRock = m_rocks[0];

        // A ghost is left only when the rock is nearly still, has ground within 0.063 below, and
        // is outside a no-ghost zone.
        if ( removedRock.rigidbody.velocity.magnitude < 0.25F &&
             removedRock.GetComponent<Rock>().isInPreventStaticRockZone() == false &&
             Physics.Raycast( removedRock.transform.position, Vector3.down, 0.063F ) == true )
        {
          addStaticRock( removedRock.transform.position);
        }

        m_rocks.Remove( removedRock );
        Destroy( removedRock ); 
      }

      m_timeSinceLastThrow = 0.0F;
      m_rocks.Add( rock );
    }
  }

  public bool canThrowARock()
  {
    if ( m_isAllowedToThrowRocks == true &&
         ( m_timeSinceLastThrow + Time.deltaTime ) > m_fireRate )
    {
      // A full list still allows a throw once the oldest rock has lived longer than the cooldown.
      return ( m_rocks.Count < m_rockCount || m_rocks[0].GetComponent<Rock>().getLifeTime() > m_rockCoolDownDuration );
    }

    return false;
  }

  void addStaticRock( Vector3 position )
  {
    
    GameObject staticRockWaiting = null;
    if ( m_staticRocks.Count < m_maximumStaticRock )
    {
      staticRockWaiting = (GameObject)Instantiate( m_rockGhostPrefab );
      
      m_staticRocks.Add( staticRockWaiting );
      // After filling, the counter equals the cap, and the modulo below wraps it to 0 so the
      // oldest ghost is reused first.
      m_currentStaticRock ++;
    }
    else
    {
      m_currentStaticRock %= m_maximumStaticRock;
      staticRockWaiting = m_staticRocks[m_currentStaticRock];

      m_currentStaticRock ++;
    }
    staticRockWaiting.transform.position = position;
    
    
  }

  public void clear()
  {
    foreach( GameObject rock in m_staticRocks )
    {
      Destroy( rock );
    }

    m_staticRocks.Clear();
    m_currentStaticRock = 0;

    foreach( GameObject rock in m_rocks )
    {
      Destroy(rock);
    }

    m_rocks.Clear();
  }

  public void removeRock( GameObject rock )
  {
    // the throw trail is still there
    for (int i = rock.transform.childCount - 1; i >= 0; i--)
    {
      rock.transform.GetChild(i).transform.parent = null;
    }

    m_rocks.Remove( rock );
    Destroy( rock );
  }

  public Vector2 getThrowDirection()
  {
    return m_throwDirection;
  }

  public bool isRockIntersectingtWithBounds( Bounds bounds )
  {
    for (int i = 0; i < m_rocks.Count; i++)
    {
      if ( m_rocks[i].collider.bounds.Intersects( bounds ) )
        return true;
    }

    return false;
  }
}
