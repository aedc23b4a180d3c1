/*
 * Base class for sprite 3D buttons. A normal sprite on the object and a pressed sprite on its
 * first child are cross-faded, and the object is nudged down while pressed, all driven by Style
 * settings. Press, release, show and hide each run as a coroutine kept in one field, so starting
 * any of them stops the one that was running. Show and hide also set clickable, which subclasses
 * check before they react to the mouse.
 */
using System.Collections;
using UnityEngine;
using VoxelBusters.DesignPatterns;

namespace UI
{
    public abstract class Button3D : MonoBehaviour
    {
        public bool clickable = true;

        private float delayVisibilityChange = 0f;

        [System.NonSerialized]
        public SpriteRenderer normalRenderer;

        [System.NonSerialized]
        public SpriteRenderer pressedRenderer;

        IEnumerator animation;
        private Vector3 originalPos;

        public virtual void Awake()
        {
            normalRenderer = GetComponent<SpriteRenderer>();
            // The pressed renderer comes from child 0, so each button needs a first child with a
            // SpriteRenderer. originalPos is the resting position that the press offset is
            // measured from.
            pressedRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
            originalPos = transform.localPosition;
        }

        protected virtual void OnMouseDown()
        {
            if (PowerManager.Instance != null) PowerManager.Instance.Action();

            if (animation != null) StopCoroutine(animation);
            // The pressed sprite is enabled before its fade starts, and the release animation
            // disables it again when it ends.
            pressedRenderer.enabled = true;
            animation = Transaction(true);
            StartCoroutine(animation);
        }

        protected virtual void OnMouseUp()
        {
            if (animation != null) StopCoroutine(animation);
            animation = Transaction(false);
            StartCoroutine(animation);
        }

        protected virtual void OnMouseUpAsButton()
        {
        }

        // ------------ реакция подавителей  -----------

        public virtual void OnGameStart()
        {
            HideButton();
        }

        public virtual void OnGameOver()
        {
            ShowButton();
        }

        public void OnGameRestart()
        {
        }

        //  методы хранятся здесь для доступа извне
        public void ShowButton()
        {
            if (animation != null) StopCoroutine(animation);
            animation = MakeVisible(true);
            StartCoroutine(animation);
            // clickable changes at once, not when the fade ends, so a hiding button ignores clicks
            // for the whole fade.
            clickable = true;
        }

        protected void HideButton()
        {
            if (animation != null) StopCoroutine(animation);
            animation = MakeVisible(false);
            StartCoroutine(animation);
            clickable = false;
        }

        /// <summary>
        /// Fades over 2 s; when shown, the normal sprite returns to the style's normal alpha and the
        /// pressed sprite ends transparent.
        /// </summary>
        IEnumerator MakeVisible(bool visible)
        {
            yield return new WaitForSeconds(delayVisibilityChange);

            normalRenderer.enabled = true;
            pressedRenderer.enabled = true;

            float time = 0f;
            float duration = 2f;
            float newAlpha = visible ? Style.Instance.style.button3DNormal.a : 0f;


            Color transparent = normalRenderer.color;
            transparent.a = 0f;
            Color normalColorOld = normalRenderer.color;
            Color pressedColorOld = pressedRenderer.color;

            Color normalColor = normalRenderer.color;
            Color pressedColor = pressedRenderer.color;

            normalColor.a = newAlpha;
            pressedColor.a = 0f;
            // Hiding starts from the renderers' current colours, while showing starts both sprites
            // from fully transparent.
            if (visible)
            {
                normalColorOld = transparent;
                pressedColorOld = transparent;
            }


            gameObject.SetActive(true);

            while (time < duration)
            {
                time += Time.smoothDeltaTime;
                normalRenderer.color = Color.Lerp(normalColorOld, normalColor, time / duration);
                pressedRenderer.color = Color.Lerp(pressedColorOld, pressedColor, time / duration);
                yield return null;
            }

            if (!visible)
            {
                // The renderers are turned off only when a hide completes; a fade-in leaves both
                // enabled.
                normalRenderer.enabled = false;
                pressedRenderer.enabled = false;
            }
        }


        IEnumerator Transaction(bool direction)
        {
            // One curve covers both phases: a press moves time from 0 to 1 and a release from 1 to
            // 2, so buttonsCurve must be defined over 0 to 2.
            float time = direction ? 0f : 1f;
            Color transparent = normalRenderer.color;
            transparent.a = 0f;

            Vector3 newPos = originalPos;
            newPos.y -= Style.Instance.style.deltaPress;

            float lerp = 0f;
            while ((direction && time < 1f) || (!direction && time < 2f))
            {
                // Time is divided by buttonsAnimDuration, so with a duration of 0.5 each phase
                // lasts about half a second.
                time += Time.smoothDeltaTime / Style.Instance.style.buttonsAnimDuration;

                lerp = Style.Instance.style.buttonsCurve.Evaluate(time);
                normalRenderer.color = Color.Lerp(transparent, Style.Instance.style.button3DNormal, lerp);
                pressedRenderer.color = Color.Lerp(transparent, Style.Instance.style.button3DPressed, 1f - lerp);

                // Position uses 1 - lerp, the same as the pressed sprite, so the button sits
                // deltaPress lower exactly when the pressed sprite is fully shown.
                transform.localPosition = Vector3.Lerp(originalPos, newPos, (1f - lerp));

                yield return null;
            }

            if (!direction) pressedRenderer.enabled = false;
        }

        public void TerminateAnimation()
        {
            // Stops the current coroutine without restoring colours or position, so the button
            // stays as its last frame left it.
            if (animation != null) StopCoroutine(animation);
        }
    }
}
