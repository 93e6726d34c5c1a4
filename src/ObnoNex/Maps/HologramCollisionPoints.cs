/*
 * Draws hologram fans from a projector to whatever it touches: each colliding object gets one
 * pooled child object whose mesh vertices are rewritten on every OnCollisionStay from the contact
 * points, and OnCollisionExit hides or destroys it. holoArray and holoHashCode are parallel lists;
 * slot i belongs to the transform instance id stored at i, or is free when that id is -1. Awake
 * prefills poolHologramSize hidden slots and AddHashCode appends new ones when all are taken.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Maps
{
		public class HologramCollisionPoints : MonoBehaviour
		{
				[Space (5)]
				[Header ("References")]
				public Transform projector;
				public Material holoMaterial;
				public Mesh mesh;

				[Space (5)]
				[Header ("Settings")]
				public string layerName;

				public int contacts = 16;
				public int poolHologramSize = 3;

				List<HologramStyle> holoArray;
				List<int> holoHashCode;

				#region Default_Pattern Methods
				void Reset ()
				{
				}

				void Awake ()
				{
						holoArray = new List<HologramStyle> (poolHologramSize);
						holoHashCode = new List<int> (poolHologramSize);
						for (int i = 0; i < poolHologramSize; i++) {
								holoArray.Add (CreateHolographic (i));
								holoHashCode.Add (-1);
						}
				}

				void OnDestroy ()
				{
				}
				#endregion

				void OnCollisionStay (Collision collision)
				{
						// Lookup is by the collision transform's instance id, so one object keeps
						// the same slot for as long as it stays in contact.
						int index = holoHashCode.IndexOf (collision.transform.GetInstanceID ());
						if (index == -1) {
								index = AddHashCode (collision.transform.GetInstanceID ());
						}
						ModifyCustomMesh (holoArray [index], collision.contacts);
				}

				void OnCollisionExit (Collision collision)
				{
						int index = holoHashCode.IndexOf (collision.transform.GetInstanceID ());
						// Slots up to and including index poolHologramSize are kept and only
						// hidden for reuse; later ones are removed from both lists at the same
						// index so the lists stay aligned.
						if (index > poolHologramSize) {
								holoHashCode.RemoveAt (index);
								Destroy (holoArray [index].gameObject);
								holoArray.RemoveAt (index);
						} else if (index != -1) {
								holoHashCode [index] = -1;
								holoArray [index].DisableHolo ();
						}
				}

				HologramStyle CreateHolographic (int index)
				{
						GameObject newGOHologramEffect = new GameObject (string.Format ("Holo {0} - {1}", name, index));
						newGOHologramEffect.layer = LayerMask.NameToLayer (layerName);

						newGOHologramEffect.transform.position = projector.position;
						newGOHologramEffect.transform.SetParent (projector);
						MeshFilter holoMeshFilter = (MeshFilter)newGOHologramEffect.AddComponent (typeof(MeshFilter));

						if (mesh != null) {
								holoMeshFilter.mesh = Instantiate (mesh);
						} else {
								holoMeshFilter.mesh = CreateCustomMesh ();
						}

						MeshRenderer holoRenderer = newGOHologramEffect.AddComponent (typeof(MeshRenderer))as MeshRenderer;
						holoRenderer.sortingOrder = 10;
						holoRenderer.material = holoMaterial;
						return newGOHologramEffect.AddComponent (typeof(HologramStyle))as HologramStyle;
				}

				public Mesh CreateCustomMesh ()
				{
						Mesh customMesh = new Mesh ();
						customMesh.name = "Holo";

						// The mesh starts collapsed at the projector; ModifyCustomMesh moves the
						// vertices later.
						Vector3[] vertices = new Vector3[contacts + 1];
						vertices [0] = projector.position;
						for (int i = 1; i < vertices.Length; i++) {
								vertices [i] = projector.position;
						}
						customMesh.vertices = vertices;

						Vector2[] uvs = new Vector2[customMesh.vertices.Length];
						for (int i = 0; i < uvs.Length; i++) {
								uvs [i] = new Vector2 (customMesh.vertices [i].x, customMesh.vertices [i].z);
						}
						customMesh.uv = uvs;

						// Builds a fan around vertex 0: with contacts 16 the 15 indices form
						// (0,1,2), (0,2,3), (0,3,4), (0,4,5), (0,5,6), each triangle reusing the
						// previous one's last vertex.
						int[] triangles = new int[contacts - 1];
						triangles [0] = 0;
						triangles [1] = 1;
						triangles [2] = 2;
						for (int i = 3; i < triangles.Length; i += 3) {
								triangles [i] = 0;
								triangles [i + 1] = triangles [i - 2] + 1;
								triangles [i + 2] = triangles [i + 1] + 1;
						}
						customMesh.triangles = triangles;

						customMesh.RecalculateNormals ();

						return customMesh;
				}

				int AddHashCode (int id)
				{
						int index = 0;
						for (; index < holoArray.Count; index++) {
								if (holoHashCode [index] == -1) {
										holoHashCode [index] = id;
										holoArray [index].EnableHolo ();
										return index;
								}
						}

						// No free slot found: index now equals Count, so the new hologram and its
						// id are appended exactly at that index.
						holoArray.Add (CreateHolographic (index));
						holoHashCode.Add (id);
						holoArray [index].EnableHolo ();

						return index;
				}

				public void ModifyCustomMesh (HologramStyle holo, ContactPoint[] contactPoints)
				{
						Vector3[] vertices = new Vector3[holo.mesh.vertices.Length];

						int contactPointIndex = 0;

						// Positions are stored as offsets from the projector, which is the parent
						// of each hologram object, so vertex 0 sits on the projector.
						vertices [0] = projector.position - projector.position;

						for (int i = 1; i < vertices.Length - 1; i += 2) {

								if (contactPointIndex < contactPoints.Length) {
										// Contact 0 fills vertex 1; contact k above 0 fills
										// vertices 2k and 2k+1, e.g. contact 1 fills 2 and 3.
										// Steps with no contact left collapse their pair onto the
										// projector, and the last vertex keeps its default zero.
										vertices [i] = contactPoints [contactPointIndex].point - projector.position;
										if (i - 1 > 0) {
												vertices [i - 1] = contactPoints [contactPointIndex].point - projector.position;
										}
								} else {
										vertices [i] = projector.position - projector.position;
										vertices [i - 1] = projector.position - projector.position;
								}

								contactPointIndex++;
						}
						holo.mesh.vertices = vertices;
				}
		}
}
