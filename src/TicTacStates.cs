/*
 * Two enums for the character: a broad physical state and a finer substate for its current action.
 */
using UnityEngine;

public enum TicTacStates {
	inAir,
	onSlope,
	onGround,
	climbing,
	onLedge,
	dead,
	scripted,
}

public enum TicTacSubStates {
	idle,
	running,
	sitting,
	sleeping,
	standingUp,
	jumping,
	falling,
	throwing,
	sliding,
	climbing,
	idleClimbing,
	onLedge,
	dying,
	dead,
	respawning,
	pickup,
	fallingToDeath,
	fallingDead,
	hitByBlock,
	hitByBlockDead,
	climbingThrow,
	runningThrow,
	ledgeThrow,
	slideThrow,
}
