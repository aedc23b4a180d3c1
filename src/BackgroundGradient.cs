/*
 * Fades a gradient background between per-chapter colour palettes whenever the chapter selector
 * announces a new chapter. Start subscribes to the selector's event, caches the renderer's
 * material and a 0-to-1 ease curve, and, when animating is on, applies the active chapter's
 * palette at once. Each selection starts a coroutine that blends the three gradient colours from
 * whatever the material shows now to the new palette. The same coroutine tints the "_FogColorTop"
 * of the two shared chapter top materials, so chapter land meshes match the sky.
 */
using UnityEngine;
using System.Collections;

public class BackgroundGradient : MonoBehaviour {
	[System.Serializable]
	public struct GradientPalette
	{
		public Color colorTop;
		public Color colorMid;
		public Color colorBot;
	}
	public bool animate;
	public ChapterSelector chapterSelector;
	public GradientPalette[] colors;

	private Material material;
	private MeshRenderer meshRenderer;
	/// <summary>
	/// Handle to the running blend, kept so a new selection can stop it before starting another.
	/// </summary>
	private IEnumerator animation;
	private AnimationCurve curve;

	void Start () 
	{
		chapterSelector.ChapterSelectEvent += OnChapterSelected;
		meshRenderer = GetComponent<MeshRenderer>();
		material = meshRenderer.material;
		curve = AnimationCurve.EaseInOut(0,0,1,1);
		if(animate)
		{
			material.SetColor("_ColorTop", colors[chapterSelector.GetActiveChapter()].colorTop);
			material.SetColor("_ColorMid", colors[chapterSelector.GetActiveChapter()].colorMid);
			material.SetColor("_ColorBot", colors[chapterSelector.GetActiveChapter()].colorBot);
			// Both shared top materials, open and locked, take the top colour as fog so either
			// look blends into the sky.
			Style.Instance.style.chaptersMatTopLocked.SetColor("_FogColorTop", colors[chapterSelector.GetActiveChapter()].colorTop);
			Style.Instance.style.chaptersMatTop.SetColor("_FogColorTop", colors[chapterSelector.GetActiveChapter()].colorTop);
		}
	}

	void OnDisable()
	{
		chapterSelector.ChapterSelectEvent -= OnChapterSelected;
	}

	void OnChapterSelected (int chapterIndex) 
	{
		// Indices past the palette array are ignored, so chapters without a palette keep the
		// current colours.
		if(animate && chapterIndex < colors.Length)
		{
			if(animation != null)
				StopCoroutine(animation);
			animation = AnimateBackground(chapterIndex);
			StartCoroutine(animation);
		}
	}

	IEnumerator AnimateBackground(int chapterIndex)
	{
		// Start colours are read back from the material, so a blend interrupted halfway continues
		// from the half-blended colours without a jump.
		GradientPalette currentColors;
		currentColors.colorTop = material.GetColor("_ColorTop");
		currentColors.colorMid = material.GetColor("_ColorMid");
		currentColors.colorBot = material.GetColor("_ColorBot");

		float progress = 0;
		float alpha = 0;
		// progress advances by real frame time, so a blend lasts about one second; at 60 fps that
		// is about 60 steps.
		while (progress < 1) 
		{
			progress += Time.deltaTime;
			alpha = curve.Evaluate(progress);
			material.SetColor("_ColorTop", Color.Lerp(currentColors.colorTop, colors[chapterIndex].colorTop, alpha));
			material.SetColor("_ColorMid", Color.Lerp(currentColors.colorMid, colors[chapterIndex].colorMid, alpha));
			material.SetColor("_ColorBot", Color.Lerp(currentColors.colorBot, colors[chapterIndex].colorBot, alpha));
			Style.Instance.style.chaptersMatTop.SetColor("_FogColorTop", Color.Lerp(currentColors.colorTop, colors[chapterIndex].colorTop, alpha));
			Style.Instance.style.chaptersMatTopLocked.SetColor("_FogColorTop", Color.Lerp(currentColors.colorTop, colors[chapterIndex].colorTop, alpha));
			yield return null;
		}
	}
}
