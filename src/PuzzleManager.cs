/*
 * Shows a puzzle only for each souvenir the player has found, counting the one at the spawn index
 * as found. Each shown puzzle is either locked already aligned or waits for its Parallax alignment
 * message to record it as solved in TicTacManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleManager : MonoBehaviour
{
	[System.Serializable]
	public class Puzzle
	{
		public GameObject m_root = null;
		public GameObject m_puzzle = null;
	}

	public bool m_solveFoundPuzzle = false;
	public bool m_lockSolvedPuzzleAtStart = true;
	public List<Puzzle> m_puzzles = null;

	// Use this for initialization
	void Start ()
	{
		List<SouvenirState> souvenirsStates = TicTacManager.getInstance().getSouvenirsStates();
		souvenirsStates[SceneManager.ms_spawnIndex].m_found = true;
		for(int i = 0; i < souvenirsStates.Count; i++)
		{
			if(!souvenirsStates[i].m_found)
			{
				m_puzzles[i].m_root.SetActive(false);
			}
			else
			{
				Parallax parallax = m_puzzles[i].m_puzzle.GetComponent<Parallax>();
				if(m_solveFoundPuzzle || (m_lockSolvedPuzzleAtStart && souvenirsStates[i].m_solved))
				{
					parallax.aligneAndLock();
				}
				else
				{
					// Per-iteration copy so each callback reports its own index rather than the
					// loop variable shared across iterations.
					int iCopy = i;
					parallax.registerForMessage(MessageType.parallaxAligned, () => TicTacManager.getInstance().setSouvenirStates(iCopy, true, true));
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}
}
