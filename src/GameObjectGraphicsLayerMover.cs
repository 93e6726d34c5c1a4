/*
 * Lets a caller move every sprite, mesh, skinned mesh and particle renderer under a GameObject
 * onto one named layer and later put each back. The constructor takes a one-time snapshot of those
 * components, including inactive children, and records each object's current layer name in a list
 * that lines up with its array by index. ChangeLayers rewrites the layer on all of them, and
 * ResetLayers walks the same arrays to restore the recorded names.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectGraphicsLayerMover {

	public GameObject obj;

	/// <summary>
	/// Filled only in the constructor, so children added later are neither moved nor restored by
	/// this object.
	/// </summary>
	private SpriteRenderer[] sprs;
	private MeshRenderer[] meshes;
	private SkinnedMeshRenderer[] skinnedMeshes;
	private ParticleSystem[] parts;
	
	/// <summary>
	/// Parallel to the arrays above: entry i is the layer name of the object holding element i, so
	/// each list must keep its array's order and length.
	/// </summary>
	private  List<string> originalSpritesLayers;
	private  List<string> originalMeshesLayers;
	private  List<string> originalSkinnedMeshesLayers;
	private  List<string> originalParticlesLayers;

	//constructor
	public GameObjectGraphicsLayerMover(GameObject _obj){

		this.obj = _obj;

		this.sprs = obj.GetComponentsInChildren<SpriteRenderer>(true);
		this.meshes = obj.GetComponentsInChildren<MeshRenderer>(true);
		this.skinnedMeshes = obj.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		this.parts = obj.GetComponentsInChildren<ParticleSystem>(true);

		//initialize lists
		this.originalSpritesLayers = new List<string>();
		this.originalMeshesLayers = new List<string>();
		this.originalSkinnedMeshesLayers = new List<string>();
		this.originalParticlesLayers = new List<string>();

		//store original layers
		foreach(SpriteRenderer sr in sprs){
			originalSpritesLayers.Add(LayerMask.LayerToName(sr.gameObject.layer));
		}
		foreach(MeshRenderer mr in meshes){
			originalMeshesLayers.Add(LayerMask.LayerToName(mr.gameObject.layer));
		}
		foreach(SkinnedMeshRenderer skmr in skinnedMeshes){
			originalSkinnedMeshesLayers.Add(LayerMask.LayerToName(skmr.gameObject.layer));
		}

		// A particle system's renderer is fetched from the system's own GameObject, so the layer
		// recorded here is that GameObject's layer.
		Renderer rend = null;
		foreach(ParticleSystem partsys in parts){ 
			rend = partsys.GetComponent<Renderer>();
			originalParticlesLayers.Add(LayerMask.LayerToName(rend.gameObject.layer));
		}
			
	}

	/// <summary>
	/// Applies one target layer to all captured objects; skinned meshes are handled inside
	/// ChangeLayerOnMeshes, and the name is turned into an index with LayerMask.NameToLayer for
	/// each object.
	/// </summary>
	public void ChangeLayers(string layer){
		ChangeLayerOnSprites(layer);
		ChangeLayerOnMeshes(layer);
		ChangeLayerOnParticles(layer);
	}

	private void ChangeLayerOnSprites(string layer){
		foreach(SpriteRenderer sr in sprs){
			// Skips renderers destroyed since construction, which Unity's overloaded null
			// comparison reports as null.
			if(sr != null){
				sr.gameObject.layer = LayerMask.NameToLayer(layer);
			}
		}
	}
	private void ChangeLayerOnMeshes(string layer){
		foreach(MeshRenderer mr in meshes){
			if(mr != null){
				mr.gameObject.layer = LayerMask.NameToLayer(layer);
			} 
		}
		foreach(SkinnedMeshRenderer skmr in skinnedMeshes){
			if(skmr != null){
				skmr.gameObject.layer = LayerMask.NameToLayer(layer);
			} 
		}
	}
	private void ChangeLayerOnParticles(string layer){
		
		Renderer rend = null;
		foreach(ParticleSystem partsys in parts){
			if(partsys != null){
				rend = partsys.GetComponent<Renderer>(); 
				rend.gameObject.layer = LayerMask.NameToLayer(layer);
			}
		}
	}


	/// <summary>
	/// Layers were stored as names and are turned back into indices with NameToLayer here.
	/// </summary>
	public void ResetLayers(){
		
		int cnt = 0;
		foreach(SpriteRenderer sr in sprs){
			if(sr != null){
				sr.gameObject.layer = LayerMask.NameToLayer(originalSpritesLayers[cnt]);
			}
			// cnt advances even for skipped entries so element i always reads recorded name i; if
			// sprs[1] was destroyed, sprs[2] still gets originalSpritesLayers[2].
			cnt++;
		}
		cnt = 0;
		foreach(MeshRenderer mr in meshes){
			if(mr != null){
				mr.gameObject.layer = LayerMask.NameToLayer(originalMeshesLayers[cnt]);
			}
			cnt++;
		}
		cnt = 0;
		foreach(SkinnedMeshRenderer skmr in skinnedMeshes){
			if(skmr != null){
				skmr.gameObject.layer = LayerMask.NameToLayer(originalSkinnedMeshesLayers[cnt]);
			}
			cnt++;
		}
		Renderer rend = null;
		cnt = 0;
		foreach(ParticleSystem partsys in parts){ 
			if(partsys != null){
				rend = partsys.GetComponent<Renderer>();
				rend.gameObject.layer = LayerMask.NameToLayer(originalParticlesLayers[cnt]);
			}
			cnt++;
		}	
	}
}
