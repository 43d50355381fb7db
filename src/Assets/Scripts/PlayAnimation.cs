/*
 * Plays a named sprite animation on this object's SpriteAnimation whenever the matching message
 * fires, with force and reverse flags set per entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayAnimation : MonoBehaviour
{
    [System.Serializable]
    public class AnimationMessage
    {
        public Message message = null;
        public string animationName;
        public bool force = false;
        public bool reverse = false;
    }

    public List<AnimationMessage> m_playMessages = new List<AnimationMessage>();
    
    private SpriteAnimation m_spriteAnimationComponent = null;

    void Start()
    {
        m_spriteAnimationComponent = GetComponent<SpriteAnimation>();

        foreach(AnimationMessage am in m_playMessages)
        {
            // The settings are copied into locals, so each callback keeps the values it had at
            // Start even if the entry is edited later.
            string animationName = am.animationName;
            bool force = am.force;
            bool reverse = am.reverse;
            am.message.register(() => {
                m_spriteAnimationComponent.setCurrentAnimation(
                    animationName,
                    force,
                    reverse,
                    0.0f,
                    false
                );
            });
        }
    }

    void OnDestroy()
    {
        foreach(AnimationMessage am in m_playMessages)
        {
            // unregister can remove the lambdas because the Message remembered each one when it
            // was registered.
            am.message.unregister();
        }
    }
}
