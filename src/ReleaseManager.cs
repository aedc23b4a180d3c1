/*
 * A persistent singleton that returns store links for the store chosen in the store field.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

public enum AppStore {
	GooglePlay,
	iTunesAppStore,
	Amazon,
	MiMarket,
}

public class ReleaseManager : MonoBehaviour
{
	public AppStore store;

	/// <summary>
	/// The order must match the AppStore values, because entries are indexed by (int)store.
	/// </summary>
	private static string[] marketLinks = new string[4]
	{
		"market://details?id=com.example.aqueducts",
		"https://itunes.apple.com/us/app/id0000000000",
		"https://www.amazon.com/gp/product/B000000000",
		"http://app.mi.com/details?id=com.example.aqueducts"
	};

	public static ReleaseManager instance = null;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}
		DontDestroyOnLoad (this);
	}

	public string GetAppLink()
	{
		return marketLinks[(int)store];
	}

	/// <summary>
	/// Returns the chosen store's link first, followed by other store links, all separated by
	/// single spaces. The first two enum members give two links and the last two give three.
	/// </summary>
	public string GetAppLinks()
	{
		string returnString = "";
		switch(store) {
		case AppStore.GooglePlay:
			returnString = returnString + marketLinks[(int)AppStore.GooglePlay] + " " 
				+ marketLinks[(int)AppStore.iTunesAppStore];
			break;
		case AppStore.iTunesAppStore:
			returnString = returnString + marketLinks[(int)AppStore.iTunesAppStore] + " " 
				+ marketLinks[(int)AppStore.GooglePlay];
			break;
		case AppStore.Amazon:
			returnString = returnString + marketLinks[(int)AppStore.Amazon] + " " 
				+ marketLinks[(int)AppStore.GooglePlay] + " " + marketLinks[(int)AppStore.iTunesAppStore];
			break;
		case AppStore.MiMarket:
			returnString = returnString + marketLinks[(int)AppStore.MiMarket] + " " 
				+ marketLinks[(int)AppStore.GooglePlay] + " " + marketLinks[(int)AppStore.iTunesAppStore];
			break;
		}

		return returnString;
	}
}
