/*
 * Grants a soft-coin reward: it credits the reward quantity, removes the reward from the inbox and
 * saves, and only then plays a particle animation. Execute picks the animation from animationMode.
 * In the map mode a particle rises from the finished level's button, arcs to the current heroic
 * button and spawns a collect effect there, with the camera optionally following it and returning.
 * In the UI mode the particle flies in UI space to the DroidBayWindow shard icon. The map steps
 * are chained through tween callbacks and coroutines, and they share currentLevel,
 * heroicLevelButton and animationEnded, which the launching coroutine polls before it releases the
 * map locks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.UI.Windows;
using UnityEngine;

namespace ObnoNex.RewardsSystem.Rewards
{
    /// <summary>
    /// Clase que resenta una recompensa de SoftCoins
    /// </summary>
    public class SoftCoinsReward : RewardBehaviour
    {
        /// <summary>
        /// Prefab that is instantiated and flown. When the level was won, its own localRotation is
        /// reused for the spawned copy.
        /// </summary>
        [Header("References")]
        [SerializeField]
        private GameObject particle = default;
        /// <summary>
        /// Effect spawned at the heroic target point when the flying particle arrives.
        /// </summary>
        [SerializeField]
        private GameObject particleCollect = default;

        [Header("Settings")]
        [SerializeField]
        private float delayTime = 0f;
        [SerializeField]
        private float timeToReach = default;

        /// <summary>
        /// El modo de animación de la recompensa
        /// </summary>
        public MemoryShardRewardAnimationMode animationMode = MemoryShardRewardAnimationMode.GO_TO_UI;

        /// <summary>
        /// In the normal map chain this is passed as both the move-to-heroic and the return-camera
        /// flag. The popup chain forces it to true.
        /// </summary>
        public bool moveCameraInNormalLogic = true;

        /// <summary>
        /// In map mode this is raised as the particle is launched. In UI mode it is raised on
        /// arrival.
        /// </summary>
        public static event Action OnAddedMemoryShard = default;
        /// <summary>
        /// Raised when the particle reaches its target in either mode. It is a public delegate
        /// field, so outside code can also assign or invoke it.
        /// </summary>
        public static Action OnMemoryShardRewardReached = default;

        /// <summary>
        /// El método que ejecutará la recompensa
        /// </summary>
        /// <param name="location"></param>
        /// <param name="reward"></param>
        public override bool Execute(string location, Reward reward)
        {
            // For any animationMode value other than these two, nothing is granted and false is
            // returned.
            switch (animationMode)
            {
                case MemoryShardRewardAnimationMode.GO_TO_NODE:
                    return Execute_GoToNode(location, reward);
                case MemoryShardRewardAnimationMode.GO_TO_UI:
                    return Execute_GoToUI(location, reward);
            }

            return false;
        }

        private TutorialsManager tutorialsManager = default;
        /// <summary>
        /// Caches the manager lazily. While the instance is invalid it returns null, and the lookup
        /// is retried on the next call.
        /// </summary>
        private TutorialsManager GetTutorialsManager()
        {
            if (tutorialsManager == null && DordaTo.IsInstanceValid)
            {
                tutorialsManager = DordaTo.Instance.tutorialsManager;
            }

            return tutorialsManager;
        }

        /// <summary>
        /// Realiza la recompensa de moverse hacia un nodo
        /// </summary>
        /// <returns></returns>
        private bool Execute_GoToNode(string location, Reward reward)
        {
            // Coins are credited and saved before any animation, so the grant does not depend on
            // the animation finishing.
            DordaTo.Instance.paymentsManager.GiftSoftCoins(reward.quantity);
            DordaTo.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
            DordaTo.Instance.SaveGame();

            LaunchInitAsyncExecution();

            // The popup chain runs only on the "Jakku" map when one of the two heroic checks
            // holds. Every other case uses the normal chain.
            if (IsFirstLevelButtonWithKeyAfterHeroic() || IsNextButtonHeroic())
            {
                if (DordaTo.Instance.memoryCard.user.GetCurrentMap() == "Jakku")
                {
                    StartCoroutine(GoToNode_LogicChainOpenMemoryInfoPopUp());
                }
                else
                {
                    StartCoroutine(GoToNode_LogicChainNormal());
                }
            }
            else
            {
                StartCoroutine(GoToNode_LogicChainNormal());
            }

            return true;
        }

        /// <summary>
        /// Returns true when the index is 0 or the current button is heroic. Otherwise it walks
        /// back and returns true if a heroic button comes before any level whose tier1 or tier2 has
        /// a "MemoryDiscs" reward. Example: at index 5 with plain level 4 and heroic level 3, the
        /// result is true; if level 4 had discs, it is false.
        /// </summary>
        private bool IsFirstLevelButtonWithKeyAfterHeroic()
        {
            int levelIndex;

            if (BlackBoard.Instance.isWin)
            {
                // Button lookups use an index that is LevelNumber minus one, so LevelNumber 6
                // looks up index 5.
                levelIndex = BlackBoard.Instance.LevelNumber - 1;
            }
            else
            {
                levelIndex = DordaTo.Instance.memoryCard.progression.FarthestLevelFinished(MapFSM.Instance.pathDrawer.name, "coreMemories");
            }
            
            if (levelIndex == 0)
            {
                return true;
            }

            AbstractLevelButton currentLevelButton = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(levelIndex);
            if (currentLevelButton == null)
            {
                return false;
            }

            if (currentLevelButton is HeroicLevelButton)
            {
                return true;
            }

            // Indices without a button are skipped entirely, so their level data is not checked
            // for discs.
            for (var i=levelIndex-1; i>=0; --i)
            {
                AbstractLevelButton levelButtonCycled = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(i);
                if (levelButtonCycled == null)
                {
                    continue;
                }

                Core.Json.Levels.Level levelEntry = Core.Json.Levels.LevelDataController.GetCoreMemory(DordaTo.Instance.gameLevels, MapFSM.Instance.pathDrawer.name, i);
                if (Core.Json.Levels.LevelDataController.GetReward(levelEntry.tier1, "MemoryDiscs") != null || Core.Json.Levels.LevelDataController.GetReward(levelEntry.tier2, "MemoryDiscs") != null)
                {
                    return false;
                }

                if (levelButtonCycled is HeroicLevelButton)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True only when a button exists at the following index and it is a HeroicLevelButton.
        /// </summary>
        private bool IsNextButtonHeroic()
        {
            int levelIndex;

            if (BlackBoard.Instance.isWin)
            {
                levelIndex = BlackBoard.Instance.LevelNumber - 1;
            }
            else
            {
                levelIndex = DordaTo.Instance.memoryCard.progression.FarthestLevelFinished(MapFSM.Instance.pathDrawer.name, "coreMemories");
            }
            
            AbstractLevelButton nextLevelButton = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(levelIndex + 1);
            if (nextLevelButton == null)
            {
                return false;
            }

            if (nextLevelButton is HeroicLevelButton)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Locks both automatic and manual map movement for the whole animation and waits for any
        /// tutorial to finish. It then flies the particle to the heroic button and unlocks once
        /// animationEnded is set.
        /// </summary>
        private IEnumerator GoToNode_LogicChainNormal()
        {
            int levelIndex = 0;
            Quaternion rotation = Quaternion.identity;

            if (MapFSM.IsInstanceValid)
            {
                MapFSM.Instance.animationMapState.lockAutoMove = true;
                MapFSM.Instance.animationMapState.lockMove = true;
            }
            else
            {
                Debug.LogError("MapFSM IS NO INSTANCED");
            }

            // Reset before anything is launched, so the wait loop below waits for this run's
            // LaunchParticle or camera-return callback.
            animationEnded = false;

            if (BlackBoard.Instance.isWin)
            {
                levelIndex = BlackBoard.Instance.LevelNumber - 1;
                rotation = particle.transform.localRotation;
            }
            else
            {
                levelIndex = DordaTo.Instance.memoryCard.progression.FarthestLevelFinished(MapFSM.Instance.pathDrawer.name, "coreMemories");
                rotation = Quaternion.identity;
            }

            // Stored so LaunchParticle can move the camera back to this node.
            currentLevel = levelIndex;

            AbstractLevelButton levelButton = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(levelIndex);

            yield return new WaitForEndOfFrame();

            // Si hay una tutoría en curso, ponemos la recompensa en cola hasta que acabe
            while (IsRunningTutorial())
            {
                yield return null;
            }

            // Paired with the EnableInput(this) call at the end of LaunchParticle.
            MapFSM.Instance.DisableInput(this);

            GameObject go = Instantiate(particle, levelButton.transform.position, rotation);
            // Parented to this object so it is destroyed together with it.
            go.transform.SetParent(transform);

            Vector3 destination = MapFSM.Instance.pathDrawer.GetCurrentHeroic().transform.position;

            Vector3 middlePoint = Vector3.Lerp(go.transform.position, destination, 0.5f);

            // Raises the arc's middle point by 3.6 units. From (0,0,0) to (4,2,0) the midpoint
            // (2,1,0) becomes (2,4.6,0).
            middlePoint = new Vector3(middlePoint.x, middlePoint.y + 3.6f, middlePoint.z);

            MoveParticles(delayTime, timeToReach, go.transform, middlePoint, destination, moveCameraInNormalLogic, moveCameraInNormalLogic);

            //UI_ShardReward_launched
            AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_launched", MasterSoundManager.EventOption.PLAY);

            OnAddedMemoryShard?.Invoke();

            // This object and its parented particles are destroyed 8 s after launch whatever the
            // animation state. OnDestroy then stops these coroutines, so the unlock below runs
            // only if animationEnded was set before that.
            Destroy(gameObject, 8f);

            // In map mode the finish call comes right after launch. In UI mode it comes on
            // arrival.
            LaunchFinishAsyncExecution();

            while (animationEnded == false)
            {
                yield return null;
            }

            if (MapFSM.IsInstanceValid)
            {
                MapFSM.Instance.animationMapState.lockAutoMove = false;
                MapFSM.Instance.animationMapState.lockMove = false;
            }
            else
            {
                Debug.LogWarning("MapFSM IS NO INSTANCED");
            }

            yield return null;
        }

        /// <summary>
        /// Differs from the normal chain: it locks only auto-move and skips the frame and tutorial
        /// waits. The camera goes to the heroic button but does not return, so LaunchParticle sets
        /// animationEnded directly. Afterwards it opens the heroic key request, rechecks rewards
        /// and refreshes the DroidBayWindow.
        /// </summary>
        private IEnumerator GoToNode_LogicChainOpenMemoryInfoPopUp()
        {
            int levelIndex = 0;
            Quaternion rotation = Quaternion.identity;

            MapFSM.Instance.animationMapState.lockAutoMove = true;
            moveCameraInNormalLogic = true;

            animationEnded = false;

            if (BlackBoard.Instance.isWin)
            {
                levelIndex = BlackBoard.Instance.LevelNumber - 1;
                rotation = particle.transform.localRotation;
            }
            else
            {
                levelIndex = DordaTo.Instance.memoryCard.progression.FarthestLevelFinished(MapFSM.Instance.pathDrawer.name, "coreMemories");
                rotation = Quaternion.identity;
            }

            currentLevel = levelIndex;
            AbstractLevelButton levelButton = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(levelIndex);
            MapFSM.Instance.DisableInput(this);

            GameObject go = Instantiate(particle, levelButton.transform.position, rotation);
            go.transform.SetParent(transform);
            // Puts the particle and its children on the Background layer.
            go.SetLayerRecursively(LayerMask.NameToLayer("Background"));

            Vector3 destination = MapFSM.Instance.pathDrawer.GetCurrentHeroic().transform.position;

            Vector3 middlePoint = Vector3.Lerp(go.transform.position, destination, 0.5f);

            middlePoint = new Vector3(middlePoint.x, middlePoint.y + 3.6f, middlePoint.z);

            // Moves the camera to the heroic button and leaves it there.
            MoveParticles(delayTime, timeToReach, go.transform, middlePoint, destination, true, false);

            //UI_ShardReward_launched
            AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_launched", MasterSoundManager.EventOption.PLAY);

            OnAddedMemoryShard?.Invoke();

            Destroy(gameObject, 8f);

            LaunchFinishAsyncExecution();

            while (animationEnded == false)
            {
                yield return null;
            }

            if (MapFSM.IsInstanceValid)
            {
                MapFSM.Instance.animationMapState.lockAutoMove = false;
            }

            // Set in MoveToHeroic. It is null when the current heroic base is not a
            // HeroicLevelButton.
            if (heroicLevelButton != null)
            {
                heroicLevelButton.OpenMemoryKeyRequest(true);
            }

            DordaTo.Instance.rewardController.CheckRewardsQuietly();

            if (WindowManager.IsInstanceValid)
            {
                (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).UpdateUI();
            }

            yield return null;
        }

        /// <summary>
        /// Realiza la recompensa de moverse hacia la UI
        /// </summary>
        /// <returns></returns>
        private bool Execute_GoToUI(string location, Reward reward)
        {
            DordaTo.Instance.paymentsManager.GiftSoftCoins(reward.quantity);
            DordaTo.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
            DordaTo.Instance.SaveGame();

            LaunchInitAsyncExecution();

            // With the animation disabled, the coins are already granted and the async execution
            // is finished at once.
            if (disableAnimation)
            {
                LaunchFinishAsyncExecution();
                return true;
            }

            int levelIndex;    

            if (BlackBoard.Instance.isWin)
            {
                levelIndex = BlackBoard.Instance.LevelNumber - 1;
            }
            else
            {
                // On a loss the particle starts from the farthest finished level on this path.
                levelIndex = DordaTo.Instance.memoryCard.progression.FarthestLevelFinished(MapFSM.Instance.pathDrawer.name, "coreMemories");
            }

            Camera UICamera = WindowManager.Instance.Canvas.worldCamera;
            Camera mapCamera = MapFSM.Instance.cameraMap;
            AbstractLevelButton levelButton = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(levelIndex);
            // Projects the button's map position to the screen with the map camera, then back into
            // world space with the UI camera, so the particle starts over the button on the
            // canvas.
            Vector3 origin = UICamera.ScreenToWorldPoint(mapCamera.WorldToScreenPoint(levelButton.transform.position));

            GameObject go = Instantiate(particle, origin, particle.transform.localRotation);

            Vector3 destination = (WindowManager.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).shardIconTransform.position;

            Vector3 middlePoint = Vector3.Lerp(origin, destination, 0.5f);

            // Offsets the middle point 0.5 units along x so the Catmull-Rom path bends instead of
            // running straight.
            middlePoint = new Vector3(middlePoint.x + 0.5f, middlePoint.y, middlePoint.z);

            // Follows a three-point Catmull-Rom path with 10 segments per waypoint. InCubic easing
            // makes it start slowly and accelerate into the icon.
            go.transform.DOPath(new Vector3[] {
                origin,
                middlePoint,
                destination
                }, timeToReach, PathType.CatmullRom, PathMode.Full3D, 10)
                .SetEase(Ease.InCubic)
                .OnComplete(() =>
                {
                    // On arrival it raises both events, schedules this object's destruction 2 s
                    // later, and ends the async execution.
                    OnMemoryShardRewardReached?.Invoke();
                    Destroy(gameObject, 2);
                    //UI_ShardReward_launched
                    AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_launched", MasterSoundManager.EventOption.PLAY);
                    OnAddedMemoryShard?.Invoke();
                    LaunchFinishAsyncExecution();
                });

            return true;
        }

        /// <summary>
        /// Realiza un movimiento de las partículas hacia el nodo forzado y después las vuelve a desplazar hacia el origen
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="middlePoint"></param>
        /// <param name="destination"></param>
        private void MoveParticles(float delayTime, float timeToReach, Transform origin, Vector3 middlePoint, Vector3 destination, bool moveCameraToHeroic, bool returnCameraFromHeroic)
        {
            // First step: a 0.2 s linear rise of 1.5 units, whose completion starts MoveToHeroic.
            // The coroutine runs on this object, so it stops if the object is destroyed.
            Vector3 up = new Vector3(origin.position.x, origin.position.y + 1.5f, origin.position.z);

            Vector3[] path = new Vector3[]
            {
                origin.position,
                up
            };

            origin.DOPath(path, 0.2f, PathType.CatmullRom, PathMode.Full3D, 10)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                StartCoroutine(MoveToHeroic(delayTime, timeToReach, origin, middlePoint, destination, moveCameraToHeroic, returnCameraFromHeroic));
            });
        }

        /// <summary>
        /// Realiza un movimiento de las partículas hacia el nodo forzado
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="middlePoint"></param>
        /// <param name="destination"></param>
        private IEnumerator MoveToHeroic(float delayTime, float timeToReach, Transform origin, Vector3 middlePoint, Vector3 destination, bool moveCameraToHeroic, bool returnCameraFromHeroic)
        {
            yield return new WaitForSeconds(delayTime);

            // Abandons the flight, leaving animationEnded unset, when the map is gone after the
            // delay.
            if (!MapFSM.IsInstanceValid)
            {
                yield break;
            }

            // The main path starts 0.5 units above the already risen position.
            Vector3 up = new Vector3(origin.position.x, origin.position.y + 0.5f, origin.position.z);

            // Target point 0.45 units above the heroic button. The collect effect spawns here too.
            Vector3 heroic = new Vector3(destination.x, destination.y + 0.45f, destination.z);

            Vector3[] path = new Vector3[]
            {
                up,
                middlePoint,
                heroic
            };

            origin.DOPath(path, timeToReach, PathType.CatmullRom, PathMode.Full3D, 10)
            .SetEase(Ease.InCubic)
            .OnComplete(() =>
            {
                StartCoroutine(LaunchParticle(heroic, returnCameraFromHeroic));
            });

            // Assigned while the tween runs. The camera move below and the popup chain read it.
            heroicLevelButton = MapFSM.Instance.pathDrawer.GetCurrentHeroic() as HeroicLevelButton;
            
            if (moveCameraToHeroic)
            {
                // 0.35 s after the flight begins, the camera starts moving to the heroic node's
                // distance, looked up with levelNumber minus one.
                yield return new WaitForSeconds(0.35f);

                if (MapFSM.IsInstanceValid)
                {
                    MapFSM.Instance.moveCameraBehaviour.StartAutoMove(DordaTo.Instance.configuration.progression.GetNodeDistance(MapFSM.Instance.pathDrawer.name, heroicLevelButton.levelNumber - 1));
                }
            }
            
        }

        /// <summary>
        /// Realiza la partícula del gasto una vez llegamos al heroico
        /// </summary>
        /// <returns></returns>
        private IEnumerator LaunchParticle(Vector3 destination, bool returnCameraFromHeroic)
        {
            GameObject go = Instantiate(particleCollect, destination, Quaternion.identity);
            go.transform.SetParent(transform);

            AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_reached", MasterSoundManager.EventOption.PLAY);

            OnMemoryShardRewardReached?.Invoke();

            // When returning, it waits 1.1 s and subscribes before starting the camera move, so
            // the end callback sets animationEnded. Otherwise animationEnded is set immediately.
            if (returnCameraFromHeroic)
            {
                yield return new WaitForSeconds(1.1f);

                if (MapFSM.IsInstanceValid)
                {
                    MovePathCameraBehaviour.OnAutoMovingEnded += AfterReturnToNode_OnAutoMovingEnded;
                    MapFSM.Instance.moveCameraBehaviour.StartAutoMove(DordaTo.Instance.configuration.progression.GetNodeDistance(MapFSM.Instance.pathDrawer.name, currentLevel));
                }
                else
                {
                    Debug.LogError("MapFSM IS NO INSTANCED");
                }
            }
            else
            {
                animationEnded = true;
            }

            // Input is re-enabled once the return move has started, or right after arrival when
            // there is no return.
            if (MapFSM.IsInstanceValid)
            {
                MapFSM.Instance.EnableInput(this);
            }
        }

        /// <summary>
        /// Evento de vuelta a nodo finalizado
        /// </summary>
        /// <param name="obj"></param>
        private void AfterReturnToNode_OnAutoMovingEnded(bool obj)
        {
            // Unsubscribes first so the static event calls this handler only once per return.
            MovePathCameraBehaviour.OnAutoMovingEnded -= AfterReturnToNode_OnAutoMovingEnded;
            animationEnded = true;
        }

        /// <summary>
        /// Reactivates the map camera and stops pending coroutines. It also removes the handler,
        /// since the static event would otherwise keep calling into this destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            if (MapFSM.IsInstanceValid && MapFSM.Instance.cameraMap != null)
            {
                MapFSM.Instance.cameraMap.gameObject.SetActive(true);
            }

            StopAllCoroutines();

            MovePathCameraBehaviour.OnAutoMovingEnded -= AfterReturnToNode_OnAutoMovingEnded;
        }

        /// <summary>
        /// Plays only the popup animation chain. It does not credit coins, touch the inbox, save,
        /// or call LaunchInitAsyncExecution.
        /// </summary>
        public bool ExecuteForTutorial()
        {
            StartCoroutine(GoToNode_LogicChainOpenMemoryInfoPopUp());
            return true;
        }

        /// <summary>
        /// Index of the origin level, which the camera returns to.
        /// </summary>
        private int currentLevel = 0;
        /// <summary>
        /// Set when the map animation ends. The launching coroutine polls it.
        /// </summary>
        private bool animationEnded = false;
        private HeroicLevelButton heroicLevelButton = null;

        //
        // Use this function to know when the reward can be played
        //
        private bool IsRunningTutorial()
        {
            TutorialsManager tutorialsManager = GetTutorialsManager();

            if (tutorialsManager == null)
                return false;

            return tutorialsManager.IsPlayingTutorial();
        }        
    }
}
