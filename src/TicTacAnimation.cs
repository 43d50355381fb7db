/*
 * Chooses the character's sprite animation and facing from the TicTacManager sub-state, the
 * movement speed and the throw direction. Start looks up the sprite, movement and throw components
 * on this object and on the first child carrying a SpriteAnimation. update then maps the sub-state
 * to a clip name and mirrors the sprite by the sign of localScale.x. Lowercase update is not a
 * Unity message, so it runs only when other code calls it.
 */
using UnityEngine;

public class TicTacAnimation : MonoBehaviour
{
	private SpriteAnimation m_spriteAnimationComponent = null;
	private TicTacMovements m_movementsComponent = null;
	private SpriteAnimation m_maskSpriteAnimationComponent = null;
	private TicTacThrow m_throwComponent = null;
	public float m_minimumSpeedForRunAnimation = 0.75f;

	void Start()
	{
		//search components//
		m_spriteAnimationComponent = (SpriteAnimation)GetComponent("SpriteAnimation");
		
		m_movementsComponent = (TicTacMovements)GetComponent("TicTacMovements");
		m_throwComponent = (TicTacThrow)GetComponent("TicTacThrow");

		// Loop ends at the first child whose SpriteAnimation lookup succeeds, leaving later
		// children unchecked.
		for(int childIndex = 0; childIndex < transform.childCount && m_maskSpriteAnimationComponent == null; childIndex++)
		{
			m_maskSpriteAnimationComponent = (SpriteAnimation)transform.GetChild(childIndex).GetComponent("SpriteAnimation");

		}
	}

	public void update()
	{
		//get tic tac sub state//
		TicTacSubStates ticTacState = TicTacManager.getInstance().getSubState();

		Vector2 currentSpeed = m_movementsComponent.getCurrentSpeed();
		Vector2 throwDirection = m_throwComponent.getThrowDirection();

		// Animation change
		switch (ticTacState)
		{
			case TicTacSubStates.jumping:
				m_spriteAnimationComponent.setCurrentAnimation("jump");
				break;
			case TicTacSubStates.falling:
				m_spriteAnimationComponent.setCurrentAnimation("fall");
				break;
			case TicTacSubStates.throwing:
				m_spriteAnimationComponent.setCurrentAnimation("throw");
				break;
			case TicTacSubStates.climbingThrow:
				// Throw direction, not movement, picks the side; a zero x component falls to the
				// left clip.
				if (throwDirection.x > 0)
				{
					m_spriteAnimationComponent.setCurrentAnimation("climbThrowRight");
				}
				else
				{
					m_spriteAnimationComponent.setCurrentAnimation("climbThrowLeft");
				}
				break;
			case TicTacSubStates.runningThrow:
				m_spriteAnimationComponent.setCurrentAnimation("runningThrow");
				break;
			case TicTacSubStates.ledgeThrow:
				m_spriteAnimationComponent.setCurrentAnimation("ledgeThrow");
				break;
			case TicTacSubStates.sliding:
				m_spriteAnimationComponent.setCurrentAnimation("slide");
				break;
			case TicTacSubStates.slideThrow:
				m_spriteAnimationComponent.setCurrentAnimation("slideThrow");
				break;
			case TicTacSubStates.running:
				// Below the threshold the idle clip shows even in running state: with 0.75, a
				// speed of 0.5 either way shows idle.
				if(Mathf.Abs(currentSpeed.x) > m_minimumSpeedForRunAnimation)
				{
					m_spriteAnimationComponent.setCurrentAnimation("run");
				}
				else
				{
					m_spriteAnimationComponent.setCurrentAnimation("idle");
				}
				break;
			case TicTacSubStates.idle:
				m_spriteAnimationComponent.setCurrentAnimation("idle");
				break;
			case TicTacSubStates.sitting:
				m_spriteAnimationComponent.setCurrentAnimation("sit");
				break;
			case TicTacSubStates.sleeping:
				m_spriteAnimationComponent.setCurrentAnimation("sleep");
				break;
			case TicTacSubStates.standingUp:
				m_spriteAnimationComponent.setCurrentAnimation("standUp");
				break;
			case TicTacSubStates.climbing:
				// Horizontal motion takes priority over vertical; left and down reuse the side and
				// climb clips with the third argument set true, and no motion passes true as the
				// second argument.
				if (currentSpeed.x > 0)
				{
					m_spriteAnimationComponent.setCurrentAnimation("climbSide");
				}
				else if (currentSpeed.x < 0)
				{
					m_spriteAnimationComponent.setCurrentAnimation("climbSide", false, true);
				}
				else if (currentSpeed.y < 0)
				{
					m_spriteAnimationComponent.setCurrentAnimation("climb", false, true);
				}
				else if(currentSpeed.y > 0)
				{
					m_spriteAnimationComponent.setCurrentAnimation("climb");
				}
				else
				{
					m_spriteAnimationComponent.setCurrentAnimation("climb", true);
				}
				break;
			case TicTacSubStates.idleClimbing:
				m_spriteAnimationComponent.setCurrentAnimation("climb", true);
				break;
			case TicTacSubStates.onLedge:
				m_spriteAnimationComponent.setCurrentAnimation("grabOnLedge");
				break;
			case TicTacSubStates.dead:
				m_spriteAnimationComponent.setCurrentAnimation("die");
				break;
			case TicTacSubStates.fallingDead:
				// Both dead sub-states here share the pickup clip.
				m_spriteAnimationComponent.setCurrentAnimation("pickup");
				break;
			case TicTacSubStates.hitByBlockDead:
				m_spriteAnimationComponent.setCurrentAnimation("pickup");
				break;
			case TicTacSubStates.pickup:
				m_spriteAnimationComponent.setCurrentAnimation("pickup");
				break;
			default:
				// Any other sub-state shows idle.
				m_spriteAnimationComponent.setCurrentAnimation("idle");
				break;
		}

		// Local scale change direction
		Vector3 localScale = transform.localScale;
		switch (ticTacState)
		{
			case TicTacSubStates.running:
			case TicTacSubStates.jumping:
			case TicTacSubStates.falling:
			case TicTacSubStates.sliding:
				// Facing follows the sign of horizontal speed; at zero speed the previous facing
				// is kept.
				if(currentSpeed.x < 0)
				{
					localScale.x = -1;
				}
				else if(currentSpeed.x > 0)
				{
					localScale.x = 1;					
				}
				break;
			case TicTacSubStates.climbing:
				// Climbing resets facing to 1, leaving left and right to the climbSide clip
				// arguments.
				localScale.x = 1;
				break;
			case TicTacSubStates.onLedge:
				if(m_movementsComponent.getLedgeZone() != null)
				{
					// Faces the ledge zone's m_toLedgeDirection; with no ledge zone the facing is
					// left unchanged.
					localScale.x = m_movementsComponent.getLedgeZone().GetComponent<LedgeZone>().m_toLedgeDirection;
				}
				break;
			case TicTacSubStates.throwing:
				if (currentSpeed.x == 0 && throwDirection.x != 0)
				{
					// Only a standing throw turns the sprite, to the sign of the throw direction:
					// x of -0.3 gives -1.
					localScale.x = throwDirection.x / Mathf.Abs(throwDirection.x);
				}
				break;		
		}
		transform.localScale = localScale;
	}
}
