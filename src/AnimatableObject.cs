/*
 * Fades and slides a sprite or 3D text in and out. Awake records the rest alpha and position; Show
 * and Hide start a coroutine that, over a 0.8 second timeline, moves alpha and height along a
 * curve from Style.Instance and switches the renderers on or off at the ends.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class AnimatableObject : MonoBehaviour
{
    #region Variables

    private SpriteRenderer spriteRenderer;

    private TextMesh textMesh;

    private float originalAlpha;

    private Vector3 originalPos;

    #endregion


    #region MonoBehaviour Funcs
    /// <summary>
    /// Captures the rest alpha and position once, so every later Show returns to them; with neither
    /// component, originalAlpha stays 0.
    /// </summary>
    private void Awake()
    {
        textMesh = GetComponent<TextMesh>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        if(spriteRenderer != null)
        {
            originalAlpha = spriteRenderer.color.a;
        }
        else if (textMesh != null)
        {
            originalAlpha = textMesh.color.a;
        }
        originalPos = transform.position;
    }
    #endregion


    #region Methods

    /// <summary>
    /// Coroutines can't start on an inactive object, so Hide does nothing then and the object keeps
    /// its current look. A Show or Hide stops the one still running, so the two never overlap.
    /// </summary>
    public void Hide()
    {
        if (this.gameObject.activeInHierarchy)
        {
            StopAllCoroutines();
            StartCoroutine(MakeVisible(false));
        }                 
    }

    public void Show()
    {
        
        if (this.gameObject.activeInHierarchy)
        {
            StopAllCoroutines();
            StartCoroutine(MakeVisible(true));
        }     
    }

    /// <summary>
    /// Zeros only the sprite's alpha so it stays invisible until Show fades it in; a text mesh is
    /// left unchanged.
    /// </summary>
    public void InitBeforeShow()
    {
        if (spriteRenderer != null)
        {
            var spriteColor = spriteRenderer.color;
            spriteColor.a = 0;
            spriteRenderer.color = spriteColor;
        }
    }

    #endregion

    #region Private Funcs

    private IEnumerator MakeVisible(bool visible)
    {
        if (visible == true)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.enabled = true;
            }
            if (textMesh != null)
            {
                textMesh.GetComponent<MeshRenderer>().enabled = true;
            }
        }

        float time = 0;
        float duration = 0.8f;

        float value = 0;

        var alpha = visible ? originalAlpha : 0;

        var curve = visible ? Style.Instance.style.showCurve : Style.Instance.style.hideCurve;


        var colorOld = Color.black;
        var color = Color.black;
        var colorTransp = Color.black;

        Vector3 positionStart = transform.position;
        Vector3 positionFinish = transform.position;

        // Showing rises from half a unit below the saved height up to it; hiding rises from the
        // current position to half a unit above the saved height, keeping the current x and z.
        if (visible)
        {
            positionStart.y = originalPos.y - 0.5f;
            positionFinish.y = originalPos.y;
        }
        else
        {
            positionFinish.y = originalPos.y + 0.5f;
        }

        if (spriteRenderer != null)
        {
            color = spriteRenderer.color;
            colorTransp = color;
            colorTransp.a = 0;
            alpha = visible ? originalAlpha : 0;
            // The sprite fades from transparent to originalAlpha when shown, and from its current
            // color to transparent when hidden; text starts from its current color.
            colorOld = visible ? colorTransp : spriteRenderer.color;
            color.a = visible ? alpha : 0;
        }
        else if (textMesh != null)
        {
            colorOld = textMesh.color;
            color = textMesh.color;
            color.a = alpha;
            colorTransp = color;
            colorTransp.a = 0;
        }

       

        // Runs one step per frame until the curve yields at least 1. Example: with a linear curve,
        // after 0.4 s value is 0.5, halfway in color and position.
        while (value < 1)
        {
            time += Time.smoothDeltaTime;
            value = curve.Evaluate(time / duration);

            if (spriteRenderer != null)
            {
                spriteRenderer.color = Color.Lerp(colorOld, color, value);
            }
            if (textMesh != null)
            {
                textMesh.color = Color.Lerp(colorOld, color, value);
            }
            transform.position = Vector3.Lerp(positionStart, positionFinish, value);

            yield return null;
        }

        // Renderers are switched off only after a hide finishes, so the fade stays visible.
        if (visible == false)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.enabled = false;
            }
            if (textMesh != null)
            {
                textMesh.GetComponent<MeshRenderer>().enabled = false;
            }
        }
    }
    #endregion

}
