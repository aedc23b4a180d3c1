/*
 * Shows or hides each AnimatableObject under a transform in turn, about 0.04 s apart. The work
 * runs as a coroutine on the singleton instance.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;
using System.Collections;

namespace Utilits
{
    public class AnimUtils : SingletonPattern<AnimUtils>
    {
        public void StartHide(Transform transformAnim)
        {
            StartCoroutine(AnimatedAppearance(transformAnim, false));
        }

        public void StartShow(Transform transformAnim)
        {
            StartCoroutine(AnimatedAppearance(transformAnim, true));
        }

        IEnumerator AnimatedAppearance(Transform transformAnim, bool show)
        {
            AnimatableObject[] animatableObjects = transformAnim.GetComponentsInChildren<AnimatableObject>();

            float delay = 0.04f;
            // The counter starts at the delay, so the first object is handled on the first frame.
            float delayCounter = delay;
            int animObjCounter = 0;

            if (show)
            {
                foreach (AnimatableObject animObj in animatableObjects)
                {
                    // Every object is prepared before any is shown, so the ones still waiting are
                    // already in their pre-show state.
                    animObj.InitBeforeShow();
                }
            }


            while (animObjCounter < animatableObjects.Length)
            {
                delayCounter += Time.deltaTime;

                if (delayCounter >= delay)
                {
                    // Resetting to zero instead of subtracting drops leftover time. At 60 fps the
                    // 0.04 s threshold is crossed every third frame, about 0.05 s apart, and at
                    // most one object is handled per frame.
                    delayCounter = 0f;

                    if (show)
                    {
                        animatableObjects[animObjCounter].Show();
                    }
                    else
                    {
                        animatableObjects[animObjCounter].Hide();
                    }
                    

                    ++animObjCounter;
                }
                yield return null;
            }
        }
    }
}
