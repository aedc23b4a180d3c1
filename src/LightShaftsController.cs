/*
 * Receives chapter and level moves, but every method body is empty, so calls change nothing.
 */
using UnityEngine;

public class LightShaftsController : MonoBehaviour 
{
	void Awake()
	{
		
	}

	public void OnMoveToChapter(int chapter)
	{
	}

	public void MoveToLevel(int chapter, int level)
	{
		StartEmission();
	}

	private void StartEmission()
	{
	}

	private void StopEmission()
	{
	}
	
}
