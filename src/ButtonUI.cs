/*
 * Gives a UI button a press-and-release animation driven by pointer events. Pointer down on an
 * interactable button fires a power-manager action, marks the button held, shows the child pressed
 * image and starts the press half. Pointer up or exit starts the release half only if the button
 * was held. Both halves share one coroutine slot, so starting one stops whichever is running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VoxelBusters.DesignPatterns;

public class ButtonUI : MonoBehaviour, IControl, IPointerEnterHandler, IPointerUpHandler, IPointerDownHandler, IPointerExitHandler
{

    bool hold;
    RectTransform rectTransform;
    IEnumerator animation;
    UnityEngine.UI.Image normal, pressed;
    Color normalStockColor;
    Button button;
    Vector3 stockSize;

    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        stockSize = rectTransform.localScale;
        button = GetComponent<Button>();
        normal = GetComponent<UnityEngine.UI.Image>();
        // The first child must carry the Image used as the pressed overlay.
        pressed = transform.GetChild(0).GetComponent<UnityEngine.UI.Image>();

        // Original alpha of the normal image, used as the fade target.
        normalStockColor = normal.color;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (hold) StartOutAnimation();
        hold = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (hold) StartOutAnimation();
        hold = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (button.interactable)
        {
            if (PowerManager.Instance != null) PowerManager.Instance.Action();
            hold = true;
            if (animation != null) StopCoroutine(animation);
            animation = Transaction(true);
            pressed.enabled = true;
            StartCoroutine(animation);
        }
    }

    public void StartOutAnimation()
    {
        if (animation != null) StopCoroutine(animation);
        animation = Transaction(false);
        StartCoroutine(animation);
    }

    IEnumerator Transaction(bool direction)
    {
        if (button.interactable)
        {
            float time = direction ? 0f : 1f;

            Color normalColor = normal.color;
            normalColor.a = 0f;
            Color normalColor_clone = normal.color;

            Color pressedColor = pressed.color;
            Color pressedColor_clone = pressed.color;

            float curve = 0f;
            // Press runs time from 0 to 1 and release from 1 to 2, so one curve covers both
            // halves. Each half lasts about buttonsAnimDuration seconds, e.g. about 0.2 s when the
            // duration is 0.2.
            while (direction && time < 1 || time < 2 && !direction)
            {
                time += Time.smoothDeltaTime / Style.Instance.style.buttonsAnimDuration;
                curve = Style.Instance.style.buttonsCurve.Evaluate(time);

                normalColor_clone.a = Mathf.Lerp(0f, normalStockColor.a, curve);
                normal.color = normalColor_clone;

                pressedColor_clone.a = Mathf.Lerp(0f, Style.Instance.style.buttonPressed.a, 1f - curve);
                pressed.color = pressedColor_clone;

                // Scale moves between stockSize times pressedScale at curve 0 and stockSize at
                // curve 1.
                rectTransform.localScale = Vector3.Lerp(stockSize * Style.Instance.style.pressedScale, stockSize, curve);
                yield return null;
            }

            // The overlay is turned off only after a release completes.
            if (!direction) pressed.enabled = false;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }
}
