/*
 * A level button in the menu that shows a level's lock state and stars and starts that level when
 * clicked. A saved state goes through SetState into UpdateState, which chooses the sprites,
 * colour, stars and clickability. Sprites come per level number from the shared Style. Only the
 * Open state runs the looping pulse, and each state change stops it first. A click on an unlocked
 * button hands the transform, chapter and level to LevelLoader.StartLevel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.DesignPatterns;
using UI;

public class MenuLevelButton : Button3D 
{
	/// <summary>
	/// With debug on, clicks cycle the shown state instead of starting the level.
	/// </summary>
	public bool debug = false;
	private int debugCounter = 0;

	public int chapterNumber;
	public int levelNumber;

	[NonSerialized]
	public LevelStateEnum buttonState = LevelStateEnum.Locked;

	private SpriteRenderer starsRenderer;

	protected Vector3 originalScale;
	protected IEnumerator animation = null;

	public override void Awake()
	{
		base.Awake();

		// The stars renderer must sit on child index 1 of this button.
		starsRenderer = transform.GetChild(1).GetComponent<SpriteRenderer>();

		// This is the base scale that the pulse multiplies, so the button returns to it when the
		// curve value is 1.
		originalScale = transform.localScale;
	}

	public void SetSavedState(LevelStateEnum state)
	{
		switch (state) {
		case LevelStateEnum.Locked:
		case LevelStateEnum.Open:
			SetState(state);
			break;

		case LevelStateEnum.Passed:
			SetState(state);
			SetStars(0);
			break;

		case LevelStateEnum.OneStar:
			SetState(state);
			SetStars(1);
			break;

		case LevelStateEnum.TwoStars:
			SetState(state);
			SetStars(2);
			break;

		case LevelStateEnum.ThreeStars:
			SetState(state);
			SetStars(3);
			break;
		}
	}

	public void SetState(LevelStateEnum state)
	{
		buttonState = state;
		UpdateState();
	}

	/// <summary>
	/// Count 1 to 3 picks starsSprites[count-1], so 2 uses index 1; 0 clears the sprite.
	/// </summary>
	public void SetStars(int count)
	{
		if (count != 0) {
			starsRenderer.sprite = Style.Instance.style.starsSprites [count-1];
		} else {
			starsRenderer.sprite = null;
		}
	}

	/// <summary>
	/// The pulse is stopped before the switch, so only Open, which restarts it, keeps pulsing. A
	/// Locked button is also made unclickable here.
	/// </summary>
	private void UpdateState()
	{
		StopPulseAnimation();

		switch (buttonState) {
		case LevelStateEnum.Locked:
			clickable = false;

			normalRenderer.sprite = GetSprite(LevelStateEnum.Locked);
			normalRenderer.color = Style.Instance.style.button3DDisabled;
			SetStars(0);

			break;

		case LevelStateEnum.Open:
			clickable = true;

			normalRenderer.sprite = GetSprite(LevelStateEnum.Open);

			pressedRenderer.sprite = GetSprite(LevelStateEnum.Passed);

			normalRenderer.color = Style.Instance.style.button3DNormal;
			SetStars(0);
			StartPulseAnimation();

			break;

		case LevelStateEnum.Passed:
			clickable = true;

			normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
			pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);

			normalRenderer.color = Style.Instance.style.button3DNormal;
			SetStars(0);
			break;

		case LevelStateEnum.OneStar:
			clickable = true;

			normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
			pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);

			normalRenderer.color = Style.Instance.style.button3DNormal;
			SetStars(1);
			break;

		case LevelStateEnum.TwoStars:
			clickable = true;

			normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
			pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);

			normalRenderer.color = Style.Instance.style.button3DNormal;
			SetStars(2);
			break;

		case LevelStateEnum.ThreeStars:
			clickable = true;

			normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
			pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);

			normalRenderer.color = Style.Instance.style.button3DNormal;
			SetStars(3);
			break;
		}
	}

	/// <summary>
	/// Bounds are checked against levelsLockedSprites only. A levelNumber at or past its length
	/// gets the last normal sprite for every state; for example, with 10 sprites, level 12 shows
	/// levelsNormalSprites[9].
	/// </summary>
	private Sprite GetSprite(LevelStateEnum state)
	{
		if (levelNumber < Style.Instance.style.levelsLockedSprites.Length) {
			switch (state) {
			case LevelStateEnum.Open:
				return Style.Instance.style.levelsNormalSprites[levelNumber];

			case LevelStateEnum.Passed:
				return Style.Instance.style.levelsPassedSprites[levelNumber];

			default:
				return Style.Instance.style.levelsLockedSprites[levelNumber];
			}
		} else {
			return Style.Instance.style.levelsNormalSprites [Style.Instance.style.levelsNormalSprites.Length - 1];
		}
	}

	protected override void OnMouseDown()
	{
		if (!this.clickable) {
			return;
		}

		base.OnMouseDown();
	}

	protected override void OnMouseUp()
	{
		if (!this.clickable) {
			return;
		}

		base.OnMouseUp();
	}

	protected override void OnMouseUpAsButton()
	{
		if (!this.clickable) {
			return;
		}

		StopPulseAnimation();

		if (debug) {
			// The counter starts at 0, so the first click gives 1 (Passed), and the fifth click
			// wraps to 0 (Open).
			debugCounter = (debugCounter + 1) % 5;

			switch(debugCounter) {
			case 0:
				SetState(LevelStateEnum.Open);
				break;
			case 1:
				SetState(LevelStateEnum.Passed);
				break;
			case 2:
				SetState(LevelStateEnum.OneStar);
				break;
			case 3:
				SetState(LevelStateEnum.TwoStars);
				break;
			case 4:
				SetState(LevelStateEnum.ThreeStars);
				break;
			}
		} else {
			// The button is made unclickable before the level starts, so a second click cannot
			// start the load again.
			clickable = false;
			LevelLoader.Instance.StartLevel (this.transform, chapterNumber, levelNumber);
		}

		base.OnMouseUp();
	}

	protected void StartPulseAnimation()
	{
		StopOldAndStartNew ();
	}

	protected void StopPulseAnimation()
	{
		if (animation != null) {
			StopCoroutine(animation);
		}
	}

	protected void StopOldAndStartNew()
	{
		if (animation != null) {
			StopCoroutine(animation);
		}
		animation = PulseAnim();
		StartCoroutine(animation);
	}

	/// <summary>
	/// Never ends on its own: each time progress reaches the last curve key's time, it resets to 0
	/// and waits 2 seconds before the next pulse. Only StopCoroutine ends it.
	/// </summary>
	protected IEnumerator PulseAnim() 
	{
		float progress = 0;
		var duration = Style.Instance.style.buttonPulseCurve.keys [Style.Instance.style.buttonPulseCurve.keys.Length - 1].time;

		while (progress < duration) 
		{
			progress += Time.smoothDeltaTime;

			var scaleValue = Style.Instance.style.buttonPulseCurve.Evaluate (progress);
			transform.localScale = originalScale * scaleValue;
			
			if (progress >= duration) 
			{
				progress = 0;
				yield return new WaitForSeconds(2);
			}

			yield return null;
		}
	}

}
