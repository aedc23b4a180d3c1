/*
 * Shows the no-ads button whenever SaveManager exists and unlockType is None, Advertises or
 * Purchase. It then shifts the button row by 0.9 when exactly one of cloudSaves and noAds is
 * active.
 */
using UnityEngine;

public class MenuButtons : MonoBehaviour 
{
	[SerializeField]
	private GameObject cloudSaves;
	[SerializeField]
	private GameObject sound;
	[SerializeField]
	private GameObject rate;
	[SerializeField]
	private GameObject noAds;

	private void Start()
	{
		if ((SaveManager.Instance && SaveManager.Instance.unlockType == UnlockType.None)
			|| (SaveManager.Instance && SaveManager.Instance.unlockType == UnlockType.Advertises)
			|| (SaveManager.Instance && SaveManager.Instance.unlockType == UnlockType.Purchase)) {
			noAds.SetActive(true);
			noAds.GetComponent<SpriteRenderer>().enabled = true;
			noAds.GetComponent<Collider>().enabled = true;
		}

		if (cloudSaves.activeInHierarchy && !noAds.activeInHierarchy) {
			transform.Translate(0.9f, 0, 0);
		} else if (!cloudSaves.activeInHierarchy && noAds.activeInHierarchy) {
			transform.Translate(-0.9f, 0, 0);
		}
	}
}
