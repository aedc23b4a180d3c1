/*
 * A 3D button that moves the chapter selector one chapter back or forward. It greys itself out and
 * stops taking clicks at either end of the chapter range.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class ChangeChapterButton : UI.Button3D
{
	public enum ChangeChapterButtonType
	{
		Next = 1,
		Prev = -1
	}
	public ChangeChapterButtonType buttonType = ChangeChapterButtonType.Next;
	public ChapterSelector chapterSelector;

	void Awake () 
	{
		base.Awake();
		normalRenderer = GetComponent<SpriteRenderer>();
		// The pressed look is drawn by the first child's sprite, which stays transparent while the
		// button is idle.
		pressedRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Called by the selector after each chapter change. With 5 chapters, Prev is disabled on
	/// chapter 0 and Next on chapter 4; every other case enables the button.
	/// </summary>
	public void UpdateButtonState()
	{
		if(buttonType == ChangeChapterButtonType.Prev)
		{
			if(chapterSelector.GetActiveChapter() == 0)
				Disable(); 
			else
				Enable();
		}
		else
		{
			if(chapterSelector.GetActiveChapter() == LevelLoader.Instance.TotalChaptersCount-1)
				Disable(); 
			else
				Enable();
		}
	}

	public void OnMouseDown ()
	{
		if(clickable)
			base.OnMouseDown();
	}
	
	public void OnMouseUp ()
	{
		if(clickable)
			base.OnMouseUp();
	}

	/// <summary>
	/// Only a press and release on the same collider counts as a click; the switch relies on the
	/// type, not on the enum's numeric values.
	/// </summary>
	public void OnMouseUpAsButton ()
	{
		if(clickable)
		{
			switch (buttonType) {
			case ChangeChapterButtonType.Prev:
				chapterSelector.PrevChapter();
				break;
			case ChangeChapterButtonType.Next:
				chapterSelector.NextChapter();
				break;
			}
		}
	}

	/// <summary>
	/// Stops any press animation first so it cannot overwrite the disabled colours.
	/// </summary>
	void Disable()
	{
		TerminateAnimation();
		Color disabledColor = Style.Instance.style.button3DDisabled;
		normalRenderer.color = disabledColor;
		pressedRenderer.color = Style.Instance.transparent;
		clickable = false;
	}

	void Enable()
	{
		TerminateAnimation();
		Color normalColor = Style.Instance.style.button3DNormal;
		normalRenderer.color = normalColor;
		pressedRenderer.color = Style.Instance.transparent;
		clickable = true;
	}
}
