/*
 * Forwards a mouse release on this object's collider to the chapter selector, selecting its
 * chapterNumber.
 */
using UnityEngine;

public class ChapterIndicatorClick : MonoBehaviour { 

	[HideInInspector]public ChapterSelector chapterSelector;
	public int chapterNumber;

	void Awake () {

	}

	public void OnMouseUpAsButton()
	{
		chapterSelector.SetChapter(chapterNumber, true);
	}

}
