/*
 * A 3D button that switches SoundManager's sound on or off when clicked and shows the sprite pair
 * for the current state.
 */
using UnityEngine;
using UI;

namespace Buttons
{
    public class MusicButton : Button3D
    {
        public Sprite[] sprites;

        private void Start()
        {
            // при старте показывает актуальную картинку кнопки
            UpdateState();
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
                Toggle();
            }
        }

        private void Toggle()
        {
            SoundManager.Instance.SoundOnOff();
            UpdateState();
        }

        private void UpdateState()
        {
            if (SoundManager.Instance != null)
            {
                bool state = SoundManager.Instance.soundOn;
                // Sprites 0 and 1 are the normal and pressed images for sound on, and 2 and 3 are
                // for sound off, so the array needs at least four entries.
                normalRenderer.sprite = sprites[state ? 0 : 2];
                pressedRenderer.sprite = sprites[state ? 1 : 3];
            }
        }
    }
}
