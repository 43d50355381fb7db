/*
 * Message identifiers are grouped in blocks. Their explicit start values are mostly multiples of
 * 16, and each unassigned member counts up from the one before it.
 */
using UnityEngine;


public enum MessageType {
	triggerEnter 				= 0,
	triggerStay,
	triggerExit,
	
	switchActivated 			= 16,
	
	navigatorStart				= 32,
	navigatorStop,
	navigatorContinue,
	navigatorEnd,
	navigatorReverse,
	navigatorReset,
	
	doorReceptacleActivated 	= 48,
	
	scriptedSequenceNone		= 64,
	scriptedSequenceStart,
	scriptedSequenceEnd,
	scriptedSequence_01,
	scriptedSequence_02,
	scriptedSequence_03,
	scriptedSequence_04,
	scriptedSequence_05,
	
	lockInputs 					= 96,// Locks Tic-Tacs inputs
	unlockInputs,				// Unlocks Tic-Tacs inputs
	preventClockTics,			// Stops clock tac every seconds until next allow clock tics
	allowClockTics,				// Starts clock tac
	forceClockTic,				// Force tic
	
	disableMask,
	enableMask,
	
	/// <summary>
	/// The explicit 103 and 110 restate where counting from lockInputs already lands. The block
	/// continues to allowPlayerCameraMovement at 124, so 125 to 127 are free before startTimelapse.
	/// </summary>
	disableWaveManager			= 103,
	enableWaveManager,			
	
	forceCameraDefaultSize,
	forceCameraSleepSize,
	freeCameraSize,
	
	enterVoid,
	exitVoid,
	
	centerCamera				= 110,
	setCameraTargetToTicTac,
	timerEnded,
	setCameraTargetToButterfly,
	
	preventToThrowRocks,
	allowToThrowRocks,
	
	allowJump,
	preventJump,
	
	deactivateCollider,
	activateCollider,
	
	transitionToCameraDefaultSize,
	transitionToCameraSleepSize,
	hideAllTips,
	
	preventPlayerCameraMovement,
	allowPlayerCameraMovement,
	
	/// <summary>
	/// C# accepts duplicate enum values, so growing the 96 block past 127 would silently share
	/// numbers with this group.
	/// </summary>
	startTimelapse				= 128,
	endTimelapse,

	playerDied					= 144,
	
	parallaxAligned				= 160,
	
	gotItLeftRight				= 176,
	gotItJump,
	gotItThrowRock,
	gotItMoveCamera,
	gotItThrowEmitter,
	gotItClimbingUp,
	gotItClimbingDown,

	emitterDisable   				= 192,

	sceneStartLoading				= 208,
	sceneSpawn						= 209,

	save							= 224,
	
}
