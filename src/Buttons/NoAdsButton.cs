/*
 * A 3D button that toggles a panel of unlock buttons and moves the main camera toward it or away
 * from it. Its sprite pair is picked once in Awake from the saved unlock type. Enable and Disable
 * switch both its visibility and its collider.
 */
using UnityEngine;
using UI;
using Firebase.Analytics;

namespace Buttons
{
    public class NoAdsButton : Button3D
    {
        [SerializeField]
        private UnlockButtons unlockButtons;

        private bool unlockButtonsVisible = false;

        private CameraMan cameraMan;

        [SerializeField]
        private Sprite [] sprites;

        private void Awake()
        {
            base.Awake();

            // Advertises uses sprites 0 and 1 and Purchase uses 2 and 3; any other unlock type
            // keeps the sprites already on the renderers.
            if (SaveManager.Instance.unlockType == UnlockType.Advertises)
            {
                normalRenderer.sprite = sprites[0];
                pressedRenderer.sprite = sprites[1];
            }
            else 
            if (SaveManager.Instance.unlockType == UnlockType.Purchase)
            {
                normalRenderer.sprite = sprites[2];
                pressedRenderer.sprite = sprites[3];
            }
        }

        private void Start()
        {
            // Camera.main must carry a CameraMan component, because the click handler calls it
            // directly.
            cameraMan = Camera.main.GetComponent<CameraMan>();
        }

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
                FirebaseAnalytics.LogEvent("Buttons", "No_ads_click", "-");


                // переключение визибилити контейнера с кнопками анлока
                unlockButtonsVisible = !unlockButtonsVisible;
                if (unlockButtonsVisible)
                {
                    unlockButtons.ShowUnlockContainer();
                }
                else
                {
                    unlockButtons.HideUnlockContainer();
                }

                // The camera target follows the same flag as the panel, so on each click the panel
                // and the camera view switch together.
                cameraMan.TranslateToNoAdsButtons(unlockButtonsVisible);
            }
        }
        public void Enable()
        {
            ShowButton();
            GetComponent<Collider>().enabled = true;
        }

        public void Disable()
        {
            GetComponent<AnimatableObject>().Hide();
            // Unity sends mouse events only to objects with an enabled collider, so the button
            // cannot be pressed again until Enable runs.
            GetComponent<Collider>().enabled = false;
        }
    }
}
