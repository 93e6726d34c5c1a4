/*
 * Tints the listed particle systems with the colour for a destroy colour, taken from a linked
 * brotherTinter or else from the parent DestroyEffect.
 */
using System.Collections.Generic;
using UnityEngine;

public class SWSpecificParticlesColorChanger : MonoBehaviour
{
    public List<ParticleSystem> particles;
    public List<Color> colors;

	public SWSpecificParticlesColorChanger brotherTinter;

	[HideInInspector]
    public int effectColor = -1;

    private void Start()
	{
		if (brotherTinter != null)
		{
			effectColor = brotherTinter.effectColor;
		}
	    else
	    {
			effectColor = transform.GetComponentInParent<DestroyEffect>().destroyColor;
		}

        // -1, the default, means no colour arrived, and only a log line is written.
        if (effectColor != -1)
	    {
		    TintParticles();
	    }
	    else
	    {
		    Debug.Log("Tint is failing");
	    }
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Colour 0 leaves the particles untouched; otherwise colors is indexed from zero, so colour 1
    /// uses colors[0], and a colour past the list end tints nothing.
    /// </summary>
    private void TintParticles()
    {
        if (effectColor == 0)
        {
            return;
        }

        int targetColor = effectColor - 1;
        if (colors.Count > targetColor)
        {
            Color newColor = colors[targetColor];
            for (int i = 0; i < particles.Count; i++)
            {
                if (particles[i] != null)
                {
                    particles[i].startColor = newColor;
                }
            }
        }
    }

}
