/*
 * Builds the row of chapter-unlock buttons in the menu and handles what happens after one is
 * chosen. Initialize instantiates buttonsCount priced buttons along x, fills in store prices when
 * PurchaseManager has them, and centres the row. When unlockForFree is set, one extra button at
 * the last index stands for unlocking by watching ads. UnlockAllChapters hides the row and either
 * unlocks every chapter through chaptersScript or, if an unlock is already saved, records Purchase
 * and hides the no-ads button. The purchase message swaps the description to a thank-you text.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;
using VoxelBusters.NativePlugins;
using Buttons;
using UnityEngine.Purchasing;
using Utilits;
using Firebase.Analytics;

public class UnlockButtons : MonoBehaviour 
{
	/// <summary>
	/// Initialize adds one to this when unlockForFree is set, so that the last index becomes the
	/// ads button.
	/// </summary>
	public int buttonsCount = 4;
	public bool unlockForFree;
	[SerializeField]
	public Chapters chaptersScript;

    [SerializeField]
    private NoAdsButton noAdsButton;
    [SerializeField]
    private UnlockPurchaseButton payButtonPrefab;
    [SerializeField]
    private Transform payButtonContainer;
    [SerializeField]
    private float spaceBetweenButtons = 0.75f;

    [SerializeField]
    private LocalizedTextMesh unlockDescription;

    [SerializeField]
    private LocalizedTextMesh title;

	private void Start()
	{
		Initialize ();
	}

	/// <summary>
	/// This is not repeatable: every call increments buttonsCount again and adds another full row
	/// of buttons.
	/// </summary>
	private void Initialize()
	{
		var offset = Vector3.zero;

		if (unlockForFree) {
			buttonsCount = buttonsCount + 1;
		}

        bool IsPurchaseUnlockType = (SaveManager.Instance.unlockType == UnlockType.Purchase);
        var IsInitialized = PurchaseManager.Instance.IsInitialized();
        string [] prices = IsPurchaseUnlockType ? PurchaseManager.Instance.pricesC : PurchaseManager.Instance.pricesNC;
        string currencyCode = IsPurchaseUnlockType ? PurchaseManager.Instance.currencyC : PurchaseManager.Instance.currencyNC;
        
        if (IsPurchaseUnlockType) 
        {
            unlockDescription.gameObject.SetActive(false);
            title.ChangeText("Donation");
        }

        for (int i = 0; i < buttonsCount; i++) 
        {
            offset.x = i * spaceBetweenButtons;

            var button = Instantiate(payButtonPrefab, payButtonContainer.position + offset, payButtonPrefab.transform.rotation, payButtonContainer);
            
            // The ads button starts at "0" and the others start from dummyNCPrices. A store price
            // replaces either one when the store is initialized and prices has an entry at that
            // index.
            var buttonPrice = IsAdsUnlockButton(i) ? "0" : PurchaseManager.Instance.dummyNCPrices[i];

            if (IsInitialized && prices != null && i < prices.Length)
            {
                buttonPrice = prices[i];
            }
            button.SetPurchaseData(i, buttonPrice, currencyCode, IsPurchaseUnlockType);
            button.unlockButtonsScript = this;
        }

		// Shifts the container by half the row width; for example, 5 buttons at 0.75 spacing span
		// 0 to 3, so the shift is -1.5 and the row sits at -1.5 to 1.5.
		var centerX =  - ( spaceBetweenButtons * (buttonsCount - 1) )/2;
		payButtonContainer.Translate (centerX, 0, 0);
	}

	public bool IsAdsUnlockButton(int buttonIndex)
	{
		return unlockForFree && (buttonIndex == (buttonsCount - 1));
	}

	/// <summary>
	/// The button index decides the unlock type. The saved unlockType decides the path: None
	/// unlocks all chapters, and any other value becomes Purchase and hides the no-ads button.
	/// </summary>
	public void UnlockAllChapters(int purchaseNumber)
	{
        var unlockType = (IsAdsUnlockButton(purchaseNumber)) ? UnlockType.Advertises : UnlockType.Purchase;

        unlockDescription.ChangeText(IsAdsUnlockButton(purchaseNumber) ? "OK" : "Thanks");

		HideUnlockContainer();

		switch(SaveManager.Instance.unlockType) {
		case UnlockType.None:
			chaptersScript.UnlockAllChapters (unlockType);

    			if(noAdsButton != null && unlockType == UnlockType.Advertises)
                {
					noAdsButton.gameObject.SetActive(true);
					noAdsButton.Enable();
    			}
                
			break;
		default:
    			SaveManager.Instance.unlockType = UnlockType.Purchase;
			Camera.main.GetComponent<CameraMan> ().TranslateToNoAdsButtons(false);
                if (noAdsButton != null)
                {
                    noAdsButton.gameObject.SetActive(false);
			}
			break;
		}
	}

	public void HideUnlockContainer()
	{	
		// Colliders are turned off before the hide animation, so buttons cannot be clicked while
		// the row fades out.
		var colliders = GetComponentsInChildren<Collider>();
		foreach (var collider in colliders) {
			collider.enabled = false;
		}

		AnimUtils.Instance.StartHide (transform);
	}

	public void ShowUnlockContainer()
	{
		gameObject.SetActive(true);

		var colliders = GetComponentsInChildren<Collider>();
		foreach (var collider in colliders) {
			collider.enabled = true;
		}

		AnimUtils.Instance.StartShow (transform);
	}

    void OnPurchaseConsumable(PurchaseEventArgs args)
    {
        unlockDescription.gameObject.SetActive(true);
        unlockDescription.ChangeText("Thanks");
    }

    /// <summary>
    /// PurchaseManager.Instance must already exist when this object is enabled.
    /// </summary>
    private void OnEnable() {
        PurchaseManager.Instance.OnPurchaseConsumable += OnPurchaseConsumable;
    }

    private void OnDisable() {
        PurchaseManager.Instance.OnPurchaseConsumable -= OnPurchaseConsumable;
    }
}
