/*
 * Fades the glow colour of up to four digit meshes. AnimateGradient waits timeDisplayed seconds,
 * then ramps animValue from 0 to 1 over timeFading, and Update samples colorGradient at animValue
 * each frame.
 */
using System.Collections;
using UnityEngine;

namespace ObnoNex.UI
{
    public class SWFloatingScoreTextController : FloatingScoreTextController
    {

        public TMPro.TextMeshProUGUI textMesh;
        public TMPro.TextMeshProUGUI textMeshDigit01, textMeshDigit02, textMeshDigit03, textMeshDigit04;

        protected override void Update()
        {
            gradientValue = colorGradient.Evaluate(animValue);
            // Unassigned digit meshes are skipped, so labels with fewer digits work.
            if (textMeshDigit01 != null)
                textMeshDigit01.glowColor = gradientValue;
            if (textMeshDigit02 != null)
                textMeshDigit02.glowColor = gradientValue;
            if (textMeshDigit03 != null)
                textMeshDigit03.glowColor = gradientValue;
            if (textMeshDigit04 != null)
                textMeshDigit04.glowColor = gradientValue;
        }

        protected override IEnumerator AnimateGradient(){
            float time = 0f;
            yield return new WaitForSeconds(timeDisplayed);
            // Once the wait ends, animValue follows the elapsed fading time every frame.
            while (time <= timeFading)
            {
                time += Time.deltaTime;
                // InverseLerp clamps to 0..1. With timeFading 0.5, animValue is 0.5 after 0.25 s,
                // and the last pass lands on 1.
                animValue = Mathf.InverseLerp(0f, timeFading, time);
                yield return null;
            }
        }
    }
}
