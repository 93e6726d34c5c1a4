/*
 * Shows one sprite per remaining layer and plays hit or break audio events; after the last layer
 * it hides the sprite, optionally after a DOTween scale to zero.
 */
using UnityEngine;
using DG.Tweening;

public class LayeredBoardPieceRenderer : PieceSpriteRenderer  {

	public Sprite[] sprites;
	public bool lastLayerHasAnim;
	public float lastLayerAnimDuration;
	public AnimationCurve lastLayerAnimCurve;

	public string hitLayerAudioEvent = "Board_HoloTileHit";
	public string breakAudioEvent = "Board_HoloTileBreak";

	public void SetLayer(int layerIndex){
		// Re-enables the sprite in case DisableAllLayers hid it; layerIndex must lie within
		// sprites.
		if(!spriteRenderer.enabled){
			spriteRenderer.enabled = true;
		}
		spriteRenderer.sprite = sprites[layerIndex];
		AudioEventsBroadcaster.SendAudioEvent(hitLayerAudioEvent,MasterSoundManager.EventOption.PLAY,null);
	}

	public void DisableAllLayers(){
		if(lastLayerHasAnim){
			// The sprite is hidden only when the tween completes.
			transform.DOScale(Vector3.zero,lastLayerAnimDuration).SetEase(lastLayerAnimCurve).OnComplete(()=>{
				spriteRenderer.enabled = false;		
			});
		}else{
			spriteRenderer.enabled = false;
		}

		AudioEventsBroadcaster.SendAudioEvent(breakAudioEvent,MasterSoundManager.EventOption.PLAY,null);
	}

}
