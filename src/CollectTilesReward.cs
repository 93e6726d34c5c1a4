/*
 * Flies a tile icon from a map level node to the missions UI. Execute resolves both end points
 * through the map and UI cameras, spawns either the particle or the sprite prefab at the node,
 * gives it an atlas sprite by name, and tweens it along a three-point path. On arrival an optional
 * sound plays, and EndMovement schedules this object's destruction and raises the static
 * OnFinishedMovement. The spawned object and any material copy are kept in fields so that
 * OnDestroy can remove them together with this component.
 */
using UnityEngine;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.Missions;
using ObnoNex.Missions.Data;

/// <summary>
/// Handles the collect tiles reward animation
/// </summary>
public class CollectTilesReward : MonoBehaviour
{
    /// <summary>
    /// Static, so one subscription hears every instance; it fires from EndMovement both after a
    /// completed flight and when the texture can't be set.
    /// </summary>
    public static System.Action OnFinishedMovement;

    [Header("References")]
    public GameObject particlePrefab;
    public GameObject spritePrefab;

    [Header("Configuration")]
    public ObjectType objectType;
    public MovementMode movementMode;
    /// <summary>
    /// Audio event name sent on arrival; when it is null or empty, no sound is played.
    /// </summary>
    public string sfxWhenReach;
    public float timeToReach = 1f;
    /// <summary>
    /// Seconds after arrival, or after a texture failure, before this object is destroyed;
    /// OnDestroy then removes the spawned tile too.
    /// </summary>
    public float timeToDestroyAfterReach = 2f;
    public PathType pathType = PathType.CatmullRom;
    public PathMode pathMode = PathMode.Full3D;
    public Ease ease = Ease.InCubic;

    private Material tileMaterialInstance;
    private GameObject gameObjectInstance;

    /// <summary>
    /// The spawned tile and the material copy live on their own, not under this object, so they are
    /// destroyed explicitly here.
    /// </summary>
    private void OnDestroy()
    {
        if(tileMaterialInstance != null)
        {
            Destroy(tileMaterialInstance);
        }

        if(gameObjectInstance != null)
        {
            Destroy(gameObjectInstance);
        }
    }

    /// <summary>
    /// Path: startPosition --> intermediate --> endPosition
    /// </summary>
    /// <param name="tileTextureName">Name of the texture to add in the PraticleSystem or Sprite</param>
    /// <param name="missionId">The identifier of the mission the tile should move to</param>
    public void Execute(string tileTextureName, string missionId = null, int initNodelevelNumber = -1)
    {
        GetInitEndPosition(missionId, out Vector3 nodePosition, out Vector3 buttonPosition, initNodelevelNumber);

        gameObjectInstance = InstantiateObjectToMove(nodePosition);
        // Only PARTICLE and SPRITE produce an object; for any other type this returns early
        // without EndMovement, so no destruction is scheduled and OnFinishedMovement does not
        // fire.
        if (gameObjectInstance == null)
        {
            return;
        }

        bool foundTexture = SetTexture(gameObjectInstance, tileTextureName);
        // A missing renderer or sprite skips the flight but still ends the movement, so listeners
        // are notified.
        if (!foundTexture)
        {
            EndMovement();
            return;
        }

        // The middle point is the midpoint shifted 0.5 units right, which bends the curve; e.g.
        // node (0,0,5) and button (2,4,5) give midpoint (1,2,5), then (1.5,2,5).
        Vector3 intermedia = Vector3.Lerp(nodePosition, buttonPosition, .5f);
        intermedia = new Vector3(intermedia.x + .5f, intermedia.y, intermedia.z);

        // Tweening animation
        gameObjectInstance.transform.DOPath(new Vector3[] { nodePosition, intermedia, buttonPosition }, timeToReach, pathType, pathMode)
            .SetEase(ease)
            .OnComplete(() => {
                // Runs once the tween completes, after timeToReach seconds with the chosen ease.
                if (!string.IsNullOrEmpty(sfxWhenReach))
                {
                    AudioEventsBroadcaster.SendAudioEvent(sfxWhenReach, MasterSoundManager.EventOption.PLAY);
                }

                EndMovement();
        });
    }
    
    private GameObject InstantiateObjectToMove(Vector3 initPos)
    {
        GameObject gameObjectToMove = null;
        if (objectType == ObjectType.PARTICLE)
        {
            gameObjectToMove = Instantiate(particlePrefab, initPos, particlePrefab.transform.localRotation);
        }
        else if (objectType == ObjectType.SPRITE)
        {
            gameObjectToMove = Instantiate(spritePrefab, initPos, spritePrefab.transform.localRotation);
        }

        return gameObjectToMove;
    }
    
    private bool SetTexture(GameObject gameObjectInstance, string tileTextureName)
    {
        bool foundTexture = false;
        if (objectType == ObjectType.PARTICLE)
        {
            foundTexture = SetTextureInParticleSystem(gameObjectInstance, tileTextureName);
        }
        else if (objectType == ObjectType.SPRITE)
        {
            foundTexture = SetTextureInSprite(gameObjectInstance, tileTextureName);
        }

        return foundTexture;
    }

    /// <summary>
    /// Level numbers are one-based while GetBaseFromLevelIndex takes a zero-based index; by default
    /// the current level from BlackBoard is used.
    /// </summary>
    private void GetInitEndPosition(string missionId, out Vector3 nodePosition, out Vector3 buttonPosition, int initNodelevelNumber)
    {
        // Get start position (node position on the map)
        int nodeLevelNumber = Singleton<BlackBoard>.Instance.LevelNumber - 1;

        // Only a positive override replaces it: initNodelevelNumber 5 gives index 4, while 0 or
        // the default -1 keep the BlackBoard level.
        if ( initNodelevelNumber > 0 )
        {
            nodeLevelNumber = initNodelevelNumber - 1;
        }

        Camera uICamera = WindowManager.Instance.Canvas.worldCamera;
        Camera mapCamera = MapFSM.Instance.cameraMap;
        AbstractLevelButton abstractBase = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(nodeLevelNumber);
        // The node's world position is projected to screen pixels by the map camera, then back
        // into world space by the UI camera, so the tile starts where the node appears on screen;
        // the depth from the map camera is reused as the distance from the UI camera.
        nodePosition = uICamera.ScreenToWorldPoint(mapCamera.WorldToScreenPoint(abstractBase.transform.position));

        // Get end position (button of Missions or missions in a popup)
        if (movementMode == MovementMode.GO_TO_MISSIONS_BUTTON)
        {
            buttonPosition = GetEndPosition_GoToMissionsButton(nodePosition);
        }
        else
        {
            buttonPosition = GetEndPosition_GoToMission(missionId, nodePosition);
        }
    }

    private Vector3 GetEndPosition_GoToMissionsButton(Vector3 nodePosition)
    {
        // The icon's x and y are combined with the node's z so the whole path stays at one depth.
        GameObject missionsButton = (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).missionsButtonIcon;
        if (missionsButton == null)
        {
            // Without the icon the tile flies to the world origin.
            return Vector3.zero;
        }

        Vector3 position = missionsButton.transform.position;
        return new Vector3(position.x, position.y, nodePosition.z);
    }

    private Vector3 GetEndPosition_GoToMission(string missionId, Vector3 nodePosition)
    {
        // For any mode other than GO_TO_MISSIONS_BUTTON, the target is a mission entry in the open
        // popup, located by missionId.
        MissionsPopupWindowLogic missionsPopup = WindowManager.Instance.CurrentPopup.WindowLogic as MissionsPopupWindowLogic;
        if (missionsPopup == null)
        {
            return Vector3.zero;
        }

        Vector3 position = missionsPopup.GetMissionButtonCollectTileTargetPosition(missionId);
        return new Vector3(position.x, position.y, nodePosition.z);
    }

    private bool SetTextureInParticleSystem(GameObject particleGameObject, string spriteName)
    {
        ParticleSystem particle = particleGameObject.GetComponent<ParticleSystem>();
        if(particle == null)
        {
            return false;
        }

        ParticleSystemRenderer renderer = particle.GetComponent<ParticleSystemRenderer>();
        if (renderer == null)
        {
            return false;
        }

        var sprite = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(spriteName + ".png");
        if(sprite == null)
        {
            return false;
        }

        tileMaterialInstance = Instantiate(renderer.material); // We need an instance so we dont modify the actual prefab
        tileMaterialInstance.mainTexture = sprite.texture;
        // The sprite is one region of its atlas texture, so the material shows only that region.
        Rect rect = sprite.textureRect;
        // Converts the pixel rect into UV space; e.g. a 1024x1024 atlas with rect
        // (256,512,128,128) gives offset (0.25,0.5) and scale (0.125,0.125).
        tileMaterialInstance.mainTextureOffset = new Vector2(rect.x / sprite.texture.width, rect.y / sprite.texture.height);
        tileMaterialInstance.mainTextureScale = new Vector2(rect.width / sprite.texture.width, rect.height / sprite.texture.height);
        renderer.material = tileMaterialInstance;
        return true;
    }

    private bool SetTextureInSprite(GameObject particleGameObject, string spriteName)
    {
        // Searches the spawned object itself first, then its children.
        SpriteRenderer renderer = particleGameObject.GetComponentInChildren<SpriteRenderer>();
        if(renderer == null)
        {
            return false;
        }

        Sprite sprite = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(spriteName + ".png");
        if (sprite == null)
        {
            return false;
        }

        renderer.sprite = sprite;
        return true;
    }

    private void EndMovement()
    {
        // The destruction is delayed, but the event fires at once.
        Destroy(this.gameObject, timeToDestroyAfterReach);
        if (OnFinishedMovement != null)
        {
            OnFinishedMovement.Invoke();
        }
    }
}
