/*
 * Shifts and restores the draw ordering of every sprite, mesh, skinned mesh and particle renderer
 * under a tile. The constructor captures those components once, including inactive ones, and
 * records each renderer's sorting layer name and sorting order in lists that line up with the
 * arrays by index. The Push methods add a signed offset to sortingOrder and the ChangeSortingLayer
 * methods rename the sorting layer, per renderer kind or, for offsets, all at once.
 * ResetGraphicsSortings writes the recorded layer and order back, undoing any mix of earlier calls
 * in one step.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileGraphicsSortingMover {

	public AbstractTile tile;

	/// <summary>
	/// Captured in the constructor, inactive children included; element i matches entry i of the
	/// snapshot lists below.
	/// </summary>
	public SpriteRenderer[] sprs;
	public MeshRenderer[] meshes;
	public SkinnedMeshRenderer[] skinnedMeshes;
	public ParticleSystem[] parts;
	
	/// <summary>
	/// Renderer sorting layer names, not GameObject layers; each pairs with the order list of the
	/// same kind at the same index.
	/// </summary>
	private List<string> originalSpritesLayers;
	private List<string> originalMeshesLayers;
	private List<string> originalSkinnedMeshesLayers;
	private List<string> originalParticlesLayers;

	private List<int> originalSpritesOrder;
	private List<int> originalMeshesOrder;
	private List<int> originalSkinnedMeshesOrder;
	private List<int> originalParticlesOrder;
	
	//constructor
	public TileGraphicsSortingMover(AbstractTile _tile){

		this.tile = _tile;

		this.sprs = tile.GetComponentsInChildren<SpriteRenderer>(true);
		this.meshes = tile.GetComponentsInChildren<MeshRenderer>(true);
		this.skinnedMeshes = tile.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		this.parts = tile.GetComponentsInChildren<ParticleSystem>(true);

		//initialize lists
		this.originalSpritesLayers = new List<string>();
		this.originalMeshesLayers = new List<string>();
		this.originalSkinnedMeshesLayers = new List<string>();
		this.originalParticlesLayers = new List<string>();

		this.originalSpritesOrder = new List<int>();
		this.originalMeshesOrder = new List<int>();
		this.originalSkinnedMeshesOrder = new List<int>();
		this.originalParticlesOrder = new List<int>();

		//store original layers and order
		foreach(SpriteRenderer sr in sprs){
			originalSpritesLayers.Add(sr.sortingLayerName);
			originalSpritesOrder.Add(sr.sortingOrder);
		}
		foreach(MeshRenderer mr in meshes){
			originalMeshesLayers.Add(mr.sortingLayerName);
			originalMeshesOrder.Add(mr.sortingOrder);
		}
		foreach(SkinnedMeshRenderer skmr in skinnedMeshes){
			originalSkinnedMeshesLayers.Add(skmr.sortingLayerName);
			originalSkinnedMeshesOrder.Add(skmr.sortingOrder);
		}

		// A particle system's sorting is read from the renderer on its own GameObject.
		Renderer rend = null;
		foreach(ParticleSystem partsys in parts){
			rend = partsys.GetComponent<Renderer>();
			originalParticlesLayers.Add(rend.sortingLayerName);
			originalParticlesOrder.Add(rend.sortingOrder);
		}
			
	}

	/// <summary>
	/// Offsets accumulate: a sprite at order 3 pushed by 10 becomes 13, and pushed by 10 again
	/// becomes 23; its sorting layer stays unchanged.
	/// </summary>
	public void PushSortingOrdersOnSprites(int incrementAmmountOrder){
		foreach(SpriteRenderer sr in sprs){
			if(sr != null){
				sr.sortingOrder += incrementAmmountOrder;
			}
		}
	}
	/// <summary>
	/// Plain and skinned meshes get the same offset.
	/// </summary>
	public void PushSortingOrdersOnMeshes(int incrementAmmountOrder){
		foreach(MeshRenderer mr in meshes){
			if(mr != null){
				mr.sortingOrder += incrementAmmountOrder;
			}
		}
		foreach(SkinnedMeshRenderer skmr in skinnedMeshes){
			if(skmr != null){
				skmr.sortingOrder += incrementAmmountOrder;
			}
		}
	}
	/// <summary>
	/// Affects the renderer on each particle system's GameObject, matching the one captured in the
	/// constructor.
	/// </summary>
	public void PushSortingOrdersOnParticles(int incrementAmmountOrder){

		Renderer rend = null;

		foreach(ParticleSystem partsys in parts){
			if(partsys != null){
				rend = partsys.GetComponent<Renderer>();
				rend.sortingOrder += incrementAmmountOrder;
			}
		}

	}
	/// <summary>
	/// Same result as calling the three per-kind Push methods with one offset; a negative offset
	/// moves everything back by that amount.
	/// </summary>
	public void PushAllSortingOrders(int incrementAmmountOrder){
		foreach(SpriteRenderer sr in sprs){
			if(sr != null){
				sr.sortingOrder += incrementAmmountOrder;
			}
		}
		foreach(MeshRenderer mr in meshes){
			if(mr != null){
				mr.sortingOrder += incrementAmmountOrder;
			}
		}
		foreach(SkinnedMeshRenderer skmr in skinnedMeshes){
			if(skmr != null){
				skmr.sortingOrder += incrementAmmountOrder;
			}
		}
		Renderer rend = null;
		foreach(ParticleSystem partsys in parts){
			if(partsys != null){
				rend = partsys.GetComponent<Renderer>();
				rend.sortingOrder += incrementAmmountOrder;
			}
		}
	}
	/// <summary>
	/// Only the sorting layer changes; sortingOrder keeps its current value, including any earlier
	/// push.
	/// </summary>
	public void ChangeSortingLayerOnSprites(string newSortingLayer){
		foreach(SpriteRenderer sr in sprs){
			if(sr != null){
				sr.sortingLayerName = newSortingLayer;
			}
		}
	}
	public void ChangeSortingLayerOnMeshes(string newSortingLayer){
		foreach(MeshRenderer mr in meshes){
			if(mr != null){
				mr.sortingLayerName = newSortingLayer;
			}
		}
		foreach(SkinnedMeshRenderer skmr in skinnedMeshes){
			if(skmr != null){
				skmr.sortingLayerName = newSortingLayer;
			}
		}
	}
	public void ChangeSortingLayerOnParticles(string newSortingLayer){
		
		Renderer rend = null;
		foreach(ParticleSystem partsys in parts){
			if(partsys != null){
				rend = partsys.GetComponent<Renderer>();
				rend.sortingLayerName = newSortingLayer;
			}
		}
	}


	/// <summary>
	/// Sets absolute snapshot values rather than subtracting offsets, so after two pushes of 10 on
	/// an order-3 sprite it returns straight to 3 and its first sorting layer.
	/// </summary>
	public void ResetGraphicsSortings(){
		
		int cnt = 0;
		foreach(SpriteRenderer sr in sprs){
			if(sr != null){
				sr.sortingLayerName = originalSpritesLayers[cnt];
				sr.sortingOrder = originalSpritesOrder[cnt];
			}
			// cnt still advances past destroyed renderers so every later element reads its own
			// snapshot entry.
			cnt++;
		}
		cnt = 0;
		foreach(MeshRenderer mr in meshes){
			if(mr != null){
				mr.sortingLayerName = originalMeshesLayers[cnt];
				mr.sortingOrder = originalMeshesOrder[cnt];
			}
			cnt++;
		}
		cnt = 0;
		foreach(SkinnedMeshRenderer skmr in skinnedMeshes){
			if(skmr != null){
				skmr.sortingLayerName = originalSkinnedMeshesLayers[cnt];
				skmr.sortingOrder = originalSkinnedMeshesOrder[cnt];
			}
			cnt++;
		}
		Renderer rend = null;
		cnt = 0;
		foreach(ParticleSystem partsys in parts){
			if(partsys != null){
				rend = partsys.GetComponent<Renderer>();
				rend.sortingLayerName =  originalParticlesLayers[cnt];
				rend.sortingOrder = originalParticlesOrder[cnt];
			}
			cnt++;
		}	
	}
}
