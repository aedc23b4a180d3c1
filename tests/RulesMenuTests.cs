// Tests of the unlock row: its prices and the unlock type each way of unlocking saves.
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class RulesMenuTests : Rules
{
    /// <summary>
    /// Row children by position: 0 to 3 are the paid buttons and 4 is the ads button.
    /// </summary>
    static GameObject PayButton(int index) => Find("UnlockButtons/PayButtons").transform.GetChild(index).gameObject;

    // Children of a pay button: 0 pressed, 1 price, 2 currency, 3 the "No ads" text.
    static GameObject Part(int index, int child) => PayButton(index).transform.GetChild(child).gameObject;

    void MenuWithStore(bool paid, UnlockType unlock = UnlockType.None)
    {
        // Installed before the launch so the store initialises with the Menu.
        PaidStore.On = paid;
        try
        {
            Menu(null, unlock);
        }
        finally
        {
            // Removed in finally so a failed launch leaves no paid store for the next test.
            PaidStore.On = false;
        }
    }

    // Four paid buttons and, last, the ads button; store prices replace the dummy ones when the store is up.
    [Theory]
    [InlineData(false, "0.99 1.99 2.99 4.99 0", null)]
    [InlineData(true, "0.99 0.99 0.99 0.99 0", "USD")]
    public void TheRowShowsStorePricesOrTheDummyOnes(bool paid, string prices, string currency)
    {
        MenuWithStore(paid);
        Transform row = Find("UnlockButtons/PayButtons").transform;
        Assert.Equal(5, row.childCount);
        // All five prices joined with spaces. The ads button always shows 0.
        Assert.Equal(prices, string.Join(" ", Enumerable.Range(0, 5).Select(i => Part(i, 1).GetComponent<TextMesh>().text)));
        // With no store, button 1's currency text stays null. With the store it reads USD.
        Assert.Equal(currency, Part(1, 2).GetComponent<TextMesh>().text);
        // The "No ads" text shows on the last paid button but not on the ads button.
        Assert.True(Part(3, 3).activeSelf);
        Assert.False(Part(4, 3).activeSelf);
        Assert.Equal(-1.5f, row.localPosition.x, 3);
    }

    [Theory]
    [InlineData(UnlockType.None, false, "4", 1, UnlockType.Advertises, true)]
    [InlineData(UnlockType.None, true, "1", 1, UnlockType.Purchase, true)]
    [InlineData(UnlockType.None, false, "FreeUnlock", 3, UnlockType.Purchase, true)]
    [InlineData(UnlockType.None, false, "FreeUnlock", 4, UnlockType.None, true)]
    [InlineData(UnlockType.Advertises, true, "1", 1, UnlockType.Purchase, false)]
    public void EachWayOfUnlockingSavesItsType(UnlockType before, bool paid, string target, int taps, UnlockType after, bool noAdsShown)
    {
        PaidStore.On = paid;
        try
        {
            Menu(null, before);
            // With an unlock already saved, the row is opened through the NoAds button.
            if (before != UnlockType.None) Click("MenuButtons/NoAds", 1);
            for (int i = 0; i < taps; i++)
            {
                // target is either the FreeUnlock object's name or a pay-button index: "4" is the
                // ads button and "1" a paid one. Per the data rows, three FreeUnlock taps save
                // Purchase and four leave None.
                Engine.Click(target == "FreeUnlock" ? Find(target) : PayButton(int.Parse(target)));
                Engine.Run(0.3f);
            }
            // Seven seconds lets the chosen unlock finish before the store is removed.
            Engine.Run(7);
        }
        finally
        {
            PaidStore.On = false;
        }
        Assert.Equal(after, SaveManager.Instance.unlockType);
        Assert.Equal(noAdsShown, Find("MenuButtons/NoAds").activeSelf);
        Chapter last = Find("Chapters/Scrollable/Chapter 2").GetComponent<Chapter>();
        // Chapter 2 opens only when some unlock type was saved.
        Assert.Equal(after == UnlockType.None ? ChapterState.Locked : ChapterState.Open, last.chapterState);
    }

    // After a purchase the row offers donations: consumable products, the donation title, a thank-you once bought.
    [Fact]
    public void AfterAPurchaseTheRowTakesDonations()
    {
        PaidStore.On = true;
        try
        {
            // With Purchase already saved, NoAds opens the row in donation form, with a new title
            // and the description hidden.
            Menu(null, UnlockType.Purchase);
            Click("MenuButtons/NoAds", 1);
            Assert.Equal("Support the game", Find("UnlockButtons/Title").GetComponent<TextMesh>().text);
            Assert.False(Find("UnlockButtons/Description").activeSelf);
            // PaidStore delivers inside the click. One second lets the thank-you text appear.
            Engine.Click(PayButton(2));
            Engine.Run(1);
        }
        finally
        {
            PaidStore.On = false;
        }
        Assert.True(Find("UnlockButtons/Description").activeSelf);
        Assert.Equal("Thank you for your support!", Find("UnlockButtons/Description").GetComponent<TextMesh>().text);
        // A donation leaves the saved unlock type at Purchase.
        Assert.Equal(UnlockType.Purchase, SaveManager.Instance.unlockType);
    }
}
