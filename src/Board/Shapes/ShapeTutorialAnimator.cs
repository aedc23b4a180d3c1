/*
 * Pulses a shape's _LightAttenuation by scaling its starting value with the style's tutorial pulse
 * curve, and repeats each cycle after a two-second pause. StopPulseAnimation lets the current
 * cycle finish. StopImmediatelyPulseAnimation halts it at once and sets the value to 0.95.
 */
using System.Collections;

using UnityEngine;
using VoxelBusters.DesignPatterns;

namespace Board.Shapes
{
	public class ShapeTutorialAnimator : MonoBehaviour
	{
		private IEnumerator tutorialAnim;
		private bool continuePulse = true;

		public void StartPulseAnimation()
		{
			continuePulse = true;
			StopOldAndStartNew();
		}

		public void StopPulseAnimation()
		{
			continuePulse = false;
		}

		public void StopImmediatelyPulseAnimation()
		{
			continuePulse = false;

			GetComponent<MeshRenderer>().material.SetFloat("_LightAttenuation", 0.95f);

			if (tutorialAnim != null)
			{
				StopCoroutine(tutorialAnim);
			}
		}

		protected void StopOldAndStartNew()
		{
			if (tutorialAnim != null)
			{
				StopCoroutine(tutorialAnim);
			}
			tutorialAnim = PulseAnim();
			StartCoroutine(tutorialAnim);
		}

		protected IEnumerator PulseAnim()
		{
			Material mat = GetComponent<MeshRenderer>().material;
			// Read once, so every multiplier scales the value from when this run began, not the
			// previous frame's value.
			float startLightAtten = mat.GetFloat("_LightAttenuation");

			float progress = 0f;
			// The cycle length is the time of the curve's last key, and Evaluate receives progress,
			// a value from 0 to that time.
			float duration = Style.Instance.style.tutorialPulseCurve.keys[Style.Instance.style.tutorialPulseCurve.keys.Length - 1].time;

			while (progress < duration)
			{
				progress += Time.smoothDeltaTime;

				float attenuationMultiplier = Style.Instance.style.tutorialPulseCurve.Evaluate(progress);

				mat.SetFloat("_LightAttenuation", startLightAtten * attenuationMultiplier);

				if (progress >= duration)
				{
					if (!continuePulse)
					{
						yield break;
					}

					// Resetting before the wait restarts the curve, and the loop condition stays
					// true, so pulsing repeats.
					progress = 0f;

					yield return new WaitForSeconds(2f);
				}

				yield return null;
			}
		}
	}
}
