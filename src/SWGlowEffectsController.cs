/*
 * Fades a single glow renderer in and out, taking its material, scale and sorting from the config
 * that matches the requested effect type. Awake hides the glow at zero alpha and fills the
 * direction-to-angle table. ActivateGlow and DeactivateGlow each stop running coroutines before
 * starting a new fade, so only the latest request drives the alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SWGlowEffectsController : MonoBehaviour
{
	public SWGlowEffectConfig[] configs;

	public Renderer glowRenderer;

	public float activationTime = 0.35f;

	private Dictionary<SWGlowEffectDirection, float> _angles;

	private void Awake()
	{
		Color color = this.glowRenderer.material.color;
		color.a = 0f;
		this.glowRenderer.material.color = color;
		this.glowRenderer.gameObject.SetActive(false);
		// Angles are radians in steps of π/4: RIGHT is 0, DOWN is π/2, LEFT is π and UP is 3π/2,
		// with the diagonals in between.
		this._angles = new Dictionary<SWGlowEffectDirection, float>
		{
			{
				SWGlowEffectDirection.RIGHT,
				0f
			},
			{
				SWGlowEffectDirection.RIGHT_UP,
				5.49778748f
			},
			{
				SWGlowEffectDirection.UP,
				4.712389f
			},
			{
				SWGlowEffectDirection.UP_LEFT,
				3.92699146f
			},
			{
				SWGlowEffectDirection.LEFT,
				3.14159274f
			},
			{
				SWGlowEffectDirection.DOWN_LEFT,
				2.3561945f
			},
			{
				SWGlowEffectDirection.DOWN,
				1.57079637f
			},
			{
				SWGlowEffectDirection.DOWN_RIGHT,
				0.785398185f
			}
		};
	}

	public void ActivateGlow(SWGlowEffectType type, SWGlowEffectDirection direction)
	{
		this.glowRenderer.gameObject.SetActive(true);
		// Only the first config whose type matches is applied; if none matches, the renderer keeps
		// its current material, scale and sorting.
		foreach (SWGlowEffectConfig sWGlowEffectConfig in this.configs)
		{
			if (type == sWGlowEffectConfig.type)
			{
				this.glowRenderer.material = sWGlowEffectConfig.material;
				this.glowRenderer.transform.localScale = sWGlowEffectConfig.localScale;
				this.glowRenderer.sortingLayerName = sWGlowEffectConfig.sortingLayerName;
				this.glowRenderer.sortingOrder = sWGlowEffectConfig.sortingOrder;
				if (type == SWGlowEffectType.DIRECTIONAL_GLOW)
				{
					this.glowRenderer.material.SetFloat("_Angle", this._angles[direction]);
				}
				break;
			}
		}
		base.StopAllCoroutines();
		base.StartCoroutine(this.GlowFadeCoroutine(1f));
	}

	public void DeactivateGlow()
	{
		base.StopAllCoroutines();
		base.StartCoroutine(this.GlowFadeCoroutine(0f));
	}

	/// <summary>
	/// Starts from the current material's alpha, which after a config swap is that material's own
	/// alpha. Example: with activationTime 0.35 and a fade from 0 to 1, alpha is 0.5 at 0.175 s.
	/// </summary>
	private IEnumerator GlowFadeCoroutine(float alphaTarget)
	{
		Color color = this.glowRenderer.material.color;
		float alphaOrigin = color.a;
		float time = 0f;
		while (time <= this.activationTime)
		{
			color.a = Mathf.Lerp(alphaOrigin, alphaTarget, time / this.activationTime);
			this.glowRenderer.material.color = color;
			yield return null;
			time += Time.deltaTime;
		}
		// The loop's last sample can fall short of the target, so the alpha is set exactly here;
		// only a fade to zero hides the object.
		color.a = alphaTarget;
		this.glowRenderer.material.color = color;
		if (alphaTarget == 0f)
		{
			this.glowRenderer.gameObject.SetActive(false);
		}
		yield break;
	}
}
