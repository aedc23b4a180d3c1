/*
 * Drives the end-of-level dialog. It fills in the title and chapter-level label, fires show and
 * hide animator triggers, staggers the stars on a win, and can hold a dialog back until an
 * interstitial ad closes. Show requests run as delayed coroutines, and any button click cancels
 * them, hides the stars and triggers hide. Buttons are disabled on click and enabled again in
 * ShowAnimEnd.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.DesignPatterns;

public class GameOverDialog : MonoBehaviour
{

    public GameManager gameManager;

    public delegate void Dialog();

    [SerializeField]
    float adsDelay = 3f;

    [SerializeField]
    GameObject starsBg;

    int starsCount;

    [SerializeField]
    Text title, chapterAndLevel;

    [SerializeField]
    CommercialBreak commercialBreak;

    Animator animator;
    RectTransform rectTransform;

    /// <summary>
    /// Trigger hashes are computed once so the animator calls avoid string lookups.
    /// </summary>
    int show = Animator.StringToHash("show");
    int hide = Animator.StringToHash("hide");

    Vector3 originalPosition;

    UnityEngine.UI.Button[] buttons;

    /// <summary>
    /// Dialog to run after an ad closes, or at once when no ad will show.
    /// </summary>
    Dialog targetDialog;

    /// <summary>
    /// Odin Inspector buttons for previewing each dialog with chapter 0, level 0.
    /// </summary>
    [ButtonGroup("ShowDialogs")]
    void ShowLooseDialog()
    {
        ShowLooseDialog(0, 0);
    }

    [ButtonGroup("ShowDialogs")]
    void ShowWinDialog()
    {
        ShowWinDialog(0, 0, 0);
    }


    void Start()
    {
        animator = GetComponent<Animator>();
        rectTransform = GetComponent<RectTransform>();
        originalPosition = rectTransform.localPosition;
        buttons = GetComponentsInChildren<UnityEngine.UI.Button>();
    }


    void OnDisable()
    {
    }

    void OnAdClosed()
    {
        commercialBreak.Hide();
        // The stored dialog runs only if the game is no longer running when the ad closes.
        if (gameManager.gameRunning == false)
        {
            targetDialog();
        }

        if (AdManager.Instance.AdClosedEvent != null) AdManager.Instance.AdClosedEvent -= OnAdClosed;
    }

    void ShowAd()
    {
    }

    public void OnClickRestart(UnityEngine.UI.Button button)
    {
        GameManager.Instance.OnClickRestart();
        SetButtonsInteractable(false);
        // Cancels pending Show and ShowStars coroutines so the dialog does not reappear after the
        // click.
        StopAllCoroutines();
        HideStars();
        Hide();
    }

    public void OnClickContinue(UnityEngine.UI.Button button)
    {
        GameManager.Instance.OnClickContinue();
        SetButtonsInteractable(false);
        StopAllCoroutines();
        HideStars();
        Hide();
    }

    public void OnClickBackButton(UnityEngine.UI.Button button)
    {
        GameManager.Instance.OnClickBackButton();
        SetButtonsInteractable(false);
        StopAllCoroutines();
        HideStars();
        Hide();
    }

    IEnumerator Show()
    {
        // The wait is tripled on the last level of a chapter, e.g. a 0.5 s dialogDelay becomes 1.5
        // s.
        float delay = LevelLoader.Instance.IsLastLevelAtChapter ? Style.Instance.style.dialogDelay * 3 : Style.Instance.style.dialogDelay;
        yield return new WaitForSeconds(delay);
        animator.enabled = true;
        animator.ResetTrigger(hide);
        animator.SetTrigger(show);
    }

    void Hide()
    {
        animator.enabled = true;
        animator.ResetTrigger(show);
        animator.SetTrigger(hide);
    }

    public void ShowWinDialog(int chapter, int level, int pStars)
    {
        if (SceneManager.GetActiveScene().name != "demoscene")
        {
            starsCount = pStars;
            starsBg.SetActive(true);
            rectTransform.localPosition = originalPosition;
            // Random.Range with ints excludes its upper bound, so the key is one of GameWin0 to
            // GameWin6.
            title.text = LanguageManager.Instance.GetTextValue("GameWin" + Random.Range(0, 7));
            // The chapter is shown in Roman numerals and the level counted from 1, e.g. chapter 0,
            // level 2 gives I - Level 3 with the localized word.
            chapterAndLevel.text = Romanizer(chapter) + " - " + LanguageManager.Instance.GetTextValue("Level") + " " + (level + 1);
            StartCoroutine(Show());
            StartCoroutine(ShowStars(pStars));
        }
    }

    public void HideStars()
    {
        // Hides only as many stars as the last win showed.
        for (int i = 0; i < starsCount; i++)
        {
            starsBg.transform.GetChild(i).GetComponent<global::Star>().Hide();
        }
    }

    IEnumerator ShowStars(int pStars)
    {
        float delay = LevelLoader.Instance.IsLastLevelAtChapter ? Style.Instance.style.dialogDelay * 3 : Style.Instance.style.dialogDelay;
        yield return new WaitForSeconds(delay);

        // After the dialog delay, one more star duration passes, and then each star appears one
        // star duration after the previous one.
        WaitForSeconds wait = new WaitForSeconds(Style.Instance.style.singleStarAnimDuration);
        yield return wait;
        for (int i = 0; i < pStars; i++)
        {
            starsBg.transform.GetChild(i).GetComponent<global::Star>().Show();
            yield return wait;
        }
    }

    public void ShowLooseDialog(int chapter, int level)
    {
        starsBg.SetActive(false);
        Vector3 pos = originalPosition;
        // On a loss the stars are hidden and the dialog sits 100 units above its stored position.
        pos.y += 100;
        rectTransform.localPosition = pos;
        title.text = LanguageManager.Instance.GetTextValue("GameLoose");
        chapterAndLevel.text = Romanizer(chapter) + " - " + LanguageManager.Instance.GetTextValue("Level") + " " + (level + 1);
        StartCoroutine(Show());
    }

    public void ShowAdThenDialog(Dialog dialog)
    {
        if (AdManager.Instance != null && AdManager.Instance.willShowAd)
        {
            commercialBreak.Show();
            AdManager.Instance.AdClosedEvent += OnAdClosed;
            AdManager.Instance.ShowInterstitialWithDelay(adsDelay);
            targetDialog = dialog;
        }
        else
        {
            targetDialog = dialog;
            targetDialog();
        }
    }

    public IEnumerator WaitAndShowDialog(Dialog dialog)
    {
        // A zero-second wait still defers the call to a later frame.
        yield return new WaitForSeconds(0f);
        dialog();
    }

    public void HideDialog()
    {
        Hide();
    }

    void ShowAnimEnd()
    {
        // GetBool on the hide trigger is true while a hide is pending. Only when none is pending
        // is the animator disabled, holding the shown pose, and the buttons enabled.
        if (animator.GetBool(hide) == false)
        {
            animator.enabled = false;
            SetButtonsInteractable(true);
        }
    }

    void SetButtonsInteractable(bool interactable)
    {
        foreach (UnityEngine.UI.Button button in buttons)
        {
            button.interactable = interactable;
        }
    }

    string Romanizer(int num)
    {
        int[] arabicNumbers =
    {
            1000, 900, 500, 400,
            100, 90, 50, 40, 10, 9, 5, 4, 1
        };

        string[] romanNumbers =
    {
            "M", "CM", "D", "CD",
            "C", "XC", "L", "XL",
            "X", "IX", "V", "IV", "I"
        };

        string result = "";
        // Shifted by one so zero-based chapters start at I. For example, chapter 3 becomes 4 and
        // yields IV, while an input of -1 gives an empty string.
        num++;
        for (int i = 0; i < arabicNumbers.Length; i++)
            while (arabicNumbers[i] <= num)
            { // Append Roman number characters
                result += romanNumbers[i];
                num -= arabicNumbers[i];
            }

        return result;
    }
}
