/*
 * Shows and hides a hologram by setting its material's _Color either to the color read in Awake or
 * to Color.clear; Awake also fills a missing material or mesh from the object's own renderer and
 * filter and starts the hologram hidden.
 */
using UnityEngine;

namespace ObnoNex.Maps
{
		public class HologramStyle : MonoBehaviour
		{
				[Space (5)]
				[HeaderAttribute ("")]
				public Material material;
				public Mesh mesh;

				Color color;

				#region Default_Pattern Methods
				void Reset ()
				{
						if (!material) {
								material = GetComponent<MeshRenderer> ().material;
						}
						if (!mesh) {
								mesh = GetComponent<MeshFilter> ().mesh;
						}
				}

				void Awake ()
				{
						Reset ();
						color = material.GetColor ("_Color");
						DisableHolo ();
				}
				#endregion

				public void EnableHolo ()
				{
						if (material == null) {
								Awake ();
						}
						material.SetColor ("_Color", color);
				}

				public void DisableHolo ()
				{
						if (material == null) {
								Awake ();
						}
						material.SetColor ("_Color", Color.clear);
				}
		}
}
