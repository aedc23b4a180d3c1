/*
 * A 3D purchase button that animates when pressed and, on click, either unlocks chapters directly
 * or starts a store purchase. Clicks are logged to Firebase Analytics. While enabled, it listens
 * for completed non-consumable purchases and unlocks chapters when the product index matches its
 * purchaseNumber. SetPurchaseData supplies the number, labels and purchase type.
 */
using Firebase.Analytics;
using System.Collections;
using UnityEngine;

public class UnlockPurchaseButton : MonoBehaviour
{
    [SerializeField]
    TextMesh priceMesh;

    [SerializeField]
    TextMesh currencyMesh;

    [SerializeField]
    SpriteRenderer pressedRenderer;

    [SerializeField]
    TextMesh noAdsText;

    public int purchaseNumber { get; private set; }

    IEnumerator animation;

    /// <summary>
    /// Resting position that the press offsets from; captured again in SetPurchaseData.
    /// </summary>
    Vector3 originalPos;

    public UnlockButtons unlockButtonsScript;

    private bool consumable;

    void Start()
    {
        originalPos = transform.localPosition;
    }

    public void OnMouseDown()
    {
        PowerManager.Instance.PermanentAction();
        pressedRenderer.gameObject.SetActive(true);
        if (animation != null) StopCoroutine(animation);
        animation = Transaction(true);
        StartCoroutine(animation);
    }

    public void OnMouseUp()
    {
        if (animation != null) StopCoroutine(animation);
        animation = Transaction(false);
        StartCoroutine(animation);
    }

    public void OnMouseUpAsButton()
    {
        // Ad-unlock buttons skip the store and unlock at once. Other buttons buy as consumable or
        // non-consumable, according to the flag from SetPurchaseData.
        if (unlockButtonsScript.IsAdsUnlockButton(purchaseNumber))
        {
            unlockButtonsScript.UnlockAllChapters(purchaseNumber);
        }
        else
        {
            if (consumable)
            {
                PurchaseManager.Instance.BuyConsumable(purchaseNumber);
            }
            else
            {
                PurchaseManager.Instance.BuyNonConsumable(purchaseNumber);
            }
        }

        FirebaseAnalytics.LogEvent("Purchases", "click_on_purchase ", "purchase_number: " + purchaseNumber);
    }

    private void OnEnable()
    {
        PurchaseManager.Instance.OnPurchaseNonConsumable += OnPurchaseNonConsumable;
    }

    void OnPurchaseNonConsumable(UnityEngine.Purchasing.PurchaseEventArgs args, int productIndex)
    {
        // Only a product index equal to this button's number unlocks chapters.
        if (purchaseNumber == productIndex)
        {
            unlockButtonsScript.UnlockAllChapters(purchaseNumber);
            FirebaseAnalytics.LogEvent("Purchases", "purchase_successfull ", "purchase_number: " + purchaseNumber);
        }

    }

    private void OnDisable()
    {
        PurchaseManager.Instance.OnPurchaseNonConsumable -= OnPurchaseNonConsumable;
    }

    public void SetPurchaseData(int number, string price, string currency, bool consumable)
    {
        purchaseNumber = number;
        originalPos = transform.localPosition;
        currencyMesh.text = currency;
        priceMesh.text = price;
        this.consumable = consumable;

        // A price of exactly "0" hides the no-ads label.
        if(price.Equals("0"))
        {
            noAdsText.gameObject.SetActive(false);
        }
    }

    IEnumerator Transaction(bool direction)
    {
        pressedRenderer.gameObject.SetActive(true);
        float time = direction ? 0f : 1f;

        Color normalColor = Color.white;
        Color transparent = new Color(normalColor.r, normalColor.g, normalColor.b, 0f);

        Vector3 newPos = originalPos;
        newPos.z -= Style.Instance.style.deltaPress;
        float curve = 0f;

        // Press advances time from 0 to 1 and release from 1 to 2 through buttonsCurve, each
        // taking about buttonsAnimDuration seconds.
        while (direction && time < 1 || time < 2 && !direction)
        {
            time += Time.smoothDeltaTime / Style.Instance.style.buttonsAnimDuration;
            curve = Style.Instance.style.buttonsCurve.Evaluate(time);

            // The pressed sprite blends from transparent white toward button3DPressed with every
            // channel halved, alpha included, weighted by 1 - curve.
            pressedRenderer.color = Color.Lerp(transparent, Style.Instance.style.button3DPressed / 2, 1f - curve);
            // Moves toward the rest position shifted by -deltaPress on z, weighted by 1 - curve.
            transform.localPosition = Vector3.Lerp(originalPos, newPos, 1f - curve);
            yield return null;
        }

        // The pressed sprite is hidden only after a full release.
        if (!direction) pressedRenderer.gameObject.SetActive(false);
    }

    public void TerminateAnimation()
    {
        // Stops the animation where it is, leaving color and position mid-transition.
        if (animation != null) StopCoroutine(animation);
    }
}
