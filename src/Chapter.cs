/*
 * Shows one chapter's level buttons, their connecting line sprites and its land meshes, driven by
 * saved progress. On Start, and whenever UpdateLevels is called again, it reads this chapter's
 * entry from the save data and gives each level button its saved state. SetState switches the land
 * between open and locked materials and shows or hides the level buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilits;

public class Chapter : MonoBehaviour
{
	public int chapterNumber;
	public ChapterState chapterState = ChapterState.Open;

	private MenuLevelButton[] levelButtons;
	private GameObject levelButtonsContainer;
	public SpriteRenderer[] lineRenderers;
	private MeshRenderer[] landMeshes;

	void Awake()
	{
		levelButtons = GetComponentsInChildren<MenuLevelButton>();
		// The parent of the first level button is taken as the container of all of them, so the
		// chapter needs at least one button.
		levelButtonsContainer = levelButtons[0].transform.parent.gameObject;
		landMeshes = GetComponentsInChildren<MeshRenderer>();
	}

	void Start()
	{
		UpdateLevels();
	}

	public void OnSelected(int prevChapter)
	{
	}
	public void OnDeselected(int newChapter)
	{
	}

	public void UpdateLevels()
	{
		// Save data is indexed by chapterNumber; with no list, or a list too short, the chapter
		// counts as having no saved progress.
		List<LevelsData> chapters = SaveManager.Instance.ChaptersData;
		LevelsData levelsData = new LevelsData();
		if(chapters != null && chapters.Count > chapterNumber)
		{
			levelsData = chapters[chapterNumber];
		}
		else
		{
			levelsData = null;
		}

		for (int i = 0; i < levelButtons.Length; i++) 
		{
			levelButtons[i].chapterNumber = chapterNumber;
			if(levelsData!= null)
			{
				// Buttons beyond the saved states are locked; with 3 saved states and 5 buttons,
				// buttons 3 and 4 are locked.
				if(i < levelsData.LevelsState.Count)
				{
					levelButtons[i].SetSavedState(levelsData.LevelsState[i]);
				}
				else
				{
					levelButtons[i].SetSavedState(LevelStateEnum.Locked);
				}
			}
			else
			{
				// Without saved progress only the very first level of the first chapter is
				// playable.
				if(chapterNumber == 0 && i == 0)
				{
					levelButtons[i].SetSavedState(LevelStateEnum.Open);
				}
				else
				{
					levelButtons[i].SetSavedState(LevelStateEnum.Locked);
				}
			}
			if(i < lineRenderers.Length)
			{
				// Line i follows button i: a non-negative state picks line sprite 1 in the normal
				// colour, a negative one sprite 0 in the disabled colour.
				bool state = levelButtons[i].buttonState >= 0;
				lineRenderers[i].sprite = state ? Style.Instance.style.levelLines[1] : Style.Instance.style.levelLines[0];
				lineRenderers[i].color = state ? Style.Instance.style.button3DNormal : Style.Instance.style.button3DDisabled;
			}
		}
	}

	/// <summary>
	/// Linear search by levelNumber, not by array position; returns null when no button matches.
	/// </summary>
	public MenuLevelButton GetLevelButton (int number)
	{
		foreach (var item in levelButtons) 
		{
			if(item.levelNumber == number)
				return item;
		}
		return null;
	}

	public void SetState(ChapterState state, bool animated)
	{
		chapterState = state;
		switch (state) 
		{
			case ChapterState.Open:
				ChangeMaterial(true, animated);
				if(animated)
				{
					levelButtonsContainer.SetActive(true);
					AnimUtils.Instance.StartShow(levelButtonsContainer.transform);
				}
				else
				{
					levelButtonsContainer.SetActive(true);	
				}
				break;
			case ChapterState.Locked:
				ChangeMaterial(false, false);
				levelButtonsContainer.SetActive(false);
				break;
		}
	}

	void ChangeMaterial(bool open, bool animated)
	{
		if(landMeshes != null)
		{
			foreach (MeshRenderer mesh in landMeshes) 
			{
				if(open)
				{
					// Meshes are told apart by a case-sensitive "top" in their name; these shared
					// style materials are also the ones the background recolours.
					mesh.material = mesh.name.Contains("top") ? Style.Instance.style.chaptersMatTop : Style.Instance.style.chaptersMatBottom;	
				}
				else
				{
					mesh.material = mesh.name.Contains("top") ? Style.Instance.style.chaptersMatTopLocked : Style.Instance.style.chaptersMatBottomLocked;
				}
			}
		}
	}
}
