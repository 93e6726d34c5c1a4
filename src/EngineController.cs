/*
 * Each frame, writes intensity to one material slot's _Intensity and uses it, clamped to 0–1, as
 * the alpha of that slot's _Color, keeping the RGB captured in Start.
 */
using UnityEngine;

public class EngineController : MonoBehaviour {

		public Renderer meshRenderer;
		[Range(-2.0f, 2.0f)] public float intensity;
		public int materialIndex = 1;

		Color startColor;

		void Reset ()
		{
				meshRenderer = GetComponent<MeshRenderer> ();
		}

		void Start ()
		{
				startColor = meshRenderer.materials [materialIndex].GetColor ("_Color");
		}

		void Update ()
		{
				if (meshRenderer == null) {
						return;
				}
				if (meshRenderer.materials == null) {
						return;
				}
				if (meshRenderer.materials.Length <= 0) {
						return;
				}

				meshRenderer.materials [materialIndex].SetFloat ("_Intensity", intensity);

				// Example: intensity 1.5 gives alpha 1, -0.5 gives alpha 0, 0.4 stays 0.4.
				meshRenderer.materials [materialIndex].SetColor ("_Color", new Color (startColor.r, startColor.g, startColor.b, Mathf.Clamp01 (intensity)));
		}
}
