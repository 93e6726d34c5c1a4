/*
 * Sends a traveller object along a curved path from an entry node, through a target piece, to an
 * exit node. Arrival at the piece is reported separately from the end of the path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using ElmeNex.Core.Utils;
using UnityEngine;

using Object = UnityEngine.Object;

[Serializable]
public class TravelAnimHelper : AnimHelper {

    public GameObject travellerPrefab;
    public TravelNodes travelCoord;
    public AnimationCurve moveAnimCurve;

    public float moveSpeed = 10.0f;

    public float distanceToFinish = 0.25f;

    public const string travelStartAudioEvent = "";
    public const string travelEndAudioEvent = "";

    /// <summary>
    /// Most recent traveller, exposed through TravellerGO and replaced on each call.
    /// </summary>
    GameObject obj;


    public GameObject TravellerGO
    {
	    get
	    {
		    return obj;
	    }
    }

    /// <summary>
    /// Needs Init to have set characterAnimator, which runs the arrival coroutine.
    /// </summary>
    public void DoTravelAnim(Vector3 targetPiecePos, Action OnFinish)
    {
       obj = Object.Instantiate(travellerPrefab);

       if (obj == null)
       {
	       return;
       }

	    var path = new List<Vector3>();

        var entryPos = travelCoord.GetEntryNodeBoardPosition();
        var exitPos = travelCoord.GetExitNodeBoardPosition();
        
        // Entry and exit keep their board x and y but take the piece's z, so the path stays in one
        // depth plane.
        var entryV3 = new Vector3(entryPos.x, entryPos.y, targetPiecePos.z);
        var exitV3 = new Vector3(exitPos.x, exitPos.y, targetPiecePos.z);

        path.Add(entryV3);
        path.Add(targetPiecePos);
        path.Add(exitV3);

        obj.transform.position = entryV3;
        var traveller = obj;

        AudioEventsBroadcaster.SendAudioEvent(travelStartAudioEvent, MasterSoundManager.EventOption.PLAY);

		// CatmullRom path through the three points with resolution 10; speed-based, so moveSpeed
		// is in units per second. The traveller destroys itself at the exit.
		obj.transform.DOPath(path.ToArray(),
                moveSpeed,
                PathType.CatmullRom,
                PathMode.Full3D,
                10)
                .SetEase(moveAnimCurve)
                .SetSpeedBased()
                .OnComplete(() => {
                    Object.Destroy(traveller);
                });

		// Travellin to Piece Audio/Finish Method
		characterAnimator.StartCoroutine(WaitForTileDistance(obj, targetPiecePos, OnFinish));
    }


	private IEnumerator WaitForTileDistance(GameObject travellingObj, Vector3 targetPiecePos, Action OnFinish)
	{
		yield return null; // wait first frame

		// Ends when the traveller comes within distanceToFinish of the piece, or as soon as the
		// traveller has been destroyed.
		while (travellingObj != null && Vector3.Distance(travellingObj.transform.position, targetPiecePos) > distanceToFinish)
    	{
    			yield return null;
    	}
    	AudioEventsBroadcaster.SendAudioEvent(travelEndAudioEvent, MasterSoundManager.EventOption.PLAY);

    	// OnFinish may be null; the end audio event is sent either way.
    	if (OnFinish != null)
    	{
    		OnFinish();
	    }
    }
}
