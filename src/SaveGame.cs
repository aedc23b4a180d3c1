/*
 * Declares LevelsData, a named list of per-level states, and an empty abstract SaveGame base
 * class.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;


// состояние каждого уровня
	[System.Serializable]
	public class LevelsData
	{
		public string name = "";
		public List<LevelStateEnum> LevelsState;

	}


[System.Serializable]
public abstract class SaveGame {

}
