/*
 * A 3D button that, when clicked while clickable, logs a Firebase event and opens ReleaseManager's
 * app link through Application.OpenURL.
 */
using UnityEngine;
using UI;
using Firebase.Analytics;



namespace Buttons
{
    public class RateButton : Button3D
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
                FirebaseAnalytics.LogEvent("Buttons", "Rate_click", "-");
                Application.OpenURL(ReleaseManager.instance.GetAppLink());
            }
        }
    }
}
