/*
 * A 3D menu button: a click while clickable calls PlayGamesScript's GPGSInit, asks PurchaseManager
 * to restore purchases and logs a Firebase event. Press and release only play the base animation.
 */
using UI;
using Firebase.Analytics;
using UnityEngine;

namespace Buttons
{
    public class CloudSavesButton : Button3D
    {
        private void OnMouseDown()
        {
            if (clickable) base.OnMouseDown();
        }

        private void OnMouseUp()
        {
            if (clickable) base.OnMouseUp();
        }

        private void OnMouseUpAsButton()
        {
            if (clickable)
            {
                base.OnMouseUpAsButton();

                PlayGamesScript.Instance.GPGSInit();

                PurchaseManager.Instance.TryToRestorePurchases();

                FirebaseAnalytics.LogEvent("Buttons", "Cloud_saves_clicked", "-");
            }
        }
    }
}
