/*
 * Unlocks all chapters for free after a tap sequence on this object and logs the event to Firebase
 * Analytics.
 */
using Firebase.Analytics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnlockForFree : MonoBehaviour
{

    [SerializeField]
    UnlockButtons unlockButtons;

    float timer;
    float counter;

    int tapsToUnlock = 3;

    public void OnMouseUpAsButton()
    {
        if (counter == 0) StartCoroutine(StartTimer());

        counter++;
    }

    void Start()
    {
    }

    IEnumerator StartTimer()
    {
        timer = 0;

        // The first window lasts up to 3 s and ends early at the third tap. The second lasts
        // another 3 s and aborts on a fourth tap. The unlock needs exactly three taps at the end,
        // e.g. taps at 0, 0.5 and 1 s unlock at about 4 s.
        while (timer < 3f)
        {
            timer += Time.deltaTime;

            if (counter == tapsToUnlock) break;

            yield return null;
        }

        timer = 0;

        while (timer < 3f)
        {
            timer += Time.deltaTime;

            if (counter > tapsToUnlock)
            {
                yield break;
            }

            yield return null;
        }

        if (counter == tapsToUnlock)
        {
            UnlockAllChapters();
        }
    }

    void UnlockAllChapters()
    {
        FirebaseAnalytics.LogEvent("Purchases", "purchase_number", "free");
        unlockButtons.UnlockAllChapters(-1);
    }
}
