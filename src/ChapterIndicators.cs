/*
 * Draws a row of chapter numbers and keeps the selected one centred and highlighted. Each
 * indicator holds two text children, a normal one and a selected one, and the selected chapter
 * shows only its selected text at full scale. SetChapter either snaps to that look or starts a
 * coroutine that eases to it, stopping any earlier transition. The whole row is shifted so the
 * selected indicator sits at the row's starting x.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChapterIndicators : MonoBehaviour 
{
	public AnimationCurve easeCurve;
	public float scrollSpeed = 1f;

	private List<TextMesh> 	indicatorsNormalState = new List<TextMesh>();
	private List<TextMesh> 	indicatorsSelectedState = new List<TextMesh>();
	private int 			chapter;
	private IEnumerator 	transition;
	[SerializeField]
	private Transform[] 	indicators;
	/// <summary>
	/// Scale of indicators that are not selected; the selected one grows to full size.
	/// </summary>
	private Vector3 		normalScale = new Vector3(0.58f, 0.58f, 0.58f);
	private Vector3 		selectedScale = Vector3.one;
	private Vector3 		originalPos;
	private Color 			colorNormal;
	private Color 			colorSelected;

	void Awake()
	{
		// Taken once in Awake as the anchor every later shift is measured from.
		originalPos = transform.localPosition;
		colorNormal = Style.Instance.style.button3DDisabled;
		colorSelected = Style.Instance.style.button3DNormal;
		for(int i = 0; i < indicators.Length; i++)
		{
			// Child 0 is read as the normal text and child 1 as the selected text of each
			// indicator.
			indicatorsNormalState.Add(indicators[i].GetChild(0).GetComponent<TextMesh>());
			indicatorsSelectedState.Add(indicators[i].GetChild(1).GetComponent<TextMesh>());
		}
	}

	public void SetChapter(int chapterNumber, bool animated)
	{
		chapter = chapterNumber;
		if(animated)
		{
			if(transition != null)
				StopCoroutine(transition);
			transition = TransitionToChapter();
			StartCoroutine(transition);
		}
		else
		{
			FocusChapterIndicator();
		}
	}

	void FocusChapterIndicator()
	{
		Color transparent = new Color(1,1,1,0);
		List<int> prevChapters = new List<int>();
		for (int i = 0; i < indicatorsNormalState.Count; i++) 
		{
			// Any other indicator whose normal text isn't in the normal colour is treated as
			// previously selected and reset.
			if(i != chapter && indicatorsNormalState[i].color != colorNormal)
				prevChapters.Add(i);
		}
		for (int i = 0; i < prevChapters.Count; i++) 
		{
			indicatorsSelectedState[prevChapters[i]].color = transparent;
			indicatorsSelectedState[prevChapters[i]].transform.localScale = normalScale;
			indicatorsNormalState[prevChapters[i]].color = colorNormal;
			indicatorsNormalState[prevChapters[i]].transform.localScale = normalScale;
		}
		indicatorsSelectedState[chapter].color = colorSelected;
		indicatorsSelectedState[chapter].transform.localScale = selectedScale;
		indicatorsNormalState[chapter].color = transparent;
		indicatorsNormalState[chapter].transform.localScale = selectedScale;
		Vector3 targetPosition = this.transform.localPosition;
		// Uses the local x of the indicator, as the animated path does.
		targetPosition.x = originalPos.x - indicators[chapter].transform.localPosition.x;
		this.transform.localPosition = targetPosition;
	}

	IEnumerator TransitionToChapter()
	{
		Color transparent = new Color(1,1,1,0);
		Vector3 from = this.transform.localPosition;
		Vector3 to = this.transform.localPosition;
		// With originalPos.x at 0 and the target indicator at local x 2, the row ends at x of -2.
		to.x = originalPos.x - indicators[chapter].transform.localPosition.x;

		List<int> prevChapters = new List<int>();
		for (int i = 0; i < indicatorsNormalState.Count; i++) 
		{
			// Collects the other indicators whose selected text differs from colorNormal; these
			// are faded back to the normal look.
			if(i != chapter && indicatorsSelectedState[i].color != colorNormal)
				prevChapters.Add(i);
		}

		float progress = 0;
		float curved = 0;
		while (progress < 1) 
		{
			// Lasts 1/scrollSpeed seconds, for example 0.5 s when scrollSpeed is 2.
			progress += scrollSpeed*Time.deltaTime;
			curved = easeCurve.Evaluate(progress);
			this.transform.localPosition = Vector3.Lerp(from, to, curved);
			for (int i = 0; i < prevChapters.Count; i++) 
			{
				// These lerps start from the current values each frame, so fades run faster than
				// the eased curve alone.
				indicatorsSelectedState[prevChapters[i]].color = Color.Lerp(indicatorsSelectedState[prevChapters[i]].color, transparent, curved);
				indicatorsSelectedState[prevChapters[i]].transform.localScale = Vector3.Lerp(indicatorsNormalState[prevChapters[i]].transform.localScale, normalScale, curved);
				indicatorsNormalState[prevChapters[i]].color = Color.Lerp(indicatorsNormalState[prevChapters[i]].color, colorNormal, curved);
				indicatorsNormalState[prevChapters[i]].transform.localScale = Vector3.Lerp(indicatorsNormalState[prevChapters[i]].transform.localScale, normalScale, curved);
			}
			indicatorsSelectedState[chapter].color = Color.Lerp(transparent, colorSelected, curved);
			indicatorsSelectedState[chapter].transform.localScale = Vector3.Lerp(normalScale, selectedScale, curved);
			indicatorsNormalState[chapter].color = Color.Lerp(indicatorsNormalState[chapter].color, transparent, curved);
			indicatorsNormalState[chapter].transform.localScale = Vector3.Lerp(normalScale, selectedScale, curved);
			yield return null;
		}
	}
}
