/*
 * Grants a memory-shard tutorial reward and plays its map animation. Execute pays out soft coins,
 * removes the reward from the inbox and saves. It then starts a coroutine that waits for a
 * tutorial item to stop before flying a particle from a level button to the current heroic node.
 * The flight runs through chained DOTween paths and coroutines, which also move the map camera and
 * keep map input disabled until the collect effect finishes. The object destroys itself eight
 * seconds after launch.
 */
using ElmeNex.Core.Utils;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using Core.Json.Levels;

namespace ObnoNex.RewardsSystem.Rewards
{
    public class TutorialMemoryShardReward : RewardBehaviour
    {
        [Header("References")]
        [SerializeField] private GameObject particle;
        [SerializeField] private GameObject particleCollect;
        [Header("Settings")]
        [SerializeField] private float delayTime;
        [SerializeField] private float timeToReach;

        /// <summary>
        /// Set by the tutorial-stop event and never reset, so after the first stop any later chain
        /// on this instance skips the wait.
        /// </summary>
        private bool continueLogicChain = false;

        private int currentLevel;

        public static event System.Action OnAddedMemoryShard;

        private void Awake()
        {
            TutorialsManager.OnStopTutorialItem += TutorialsManager_OnStopTutorialItem;
        }

        private void OnDestroy()
        {
            TutorialsManager.OnStopTutorialItem -= TutorialsManager_OnStopTutorialItem;
            if (Singleton<MapFSM>.IsInstanceValid)
            {
                Singleton<MapFSM>.Instance.animationMapState.lockAutoMove = false;
            }
            StopAllCoroutines();
        }

        private void TutorialsManager_OnStopTutorialItem(AbstractTutorialItem tutorialItem)
        {
            continueLogicChain = true;
        }

        /// <summary>
        /// The reward is paid and saved before any animation. True is returned at once while the
        /// animation continues on its own.
        /// </summary>
        public override bool Execute(string location, Reward reward)
        {
            Singleton<DordaTo>.Instance.paymentsManager.GiftSoftCoins(reward.quantity);
            Singleton<DordaTo>.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
            Singleton<DordaTo>.Instance.SaveGame();

            StartCoroutine(LogiChain());

            return true;
        }

        private IEnumerator LogiChain()
        {
            int levelIndex = 0;
            Quaternion rotation = Quaternion.identity;

            LaunchInitAsyncExecution();

            // On a win the shard starts at the level just played: LevelNumber 5 gives index 4, and
            // the particle keeps its prefab rotation. Otherwise it starts, unrotated, at the
            // farthest finished coreMemories level on the current path.
            if (Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.isWin)
            {
                levelIndex = Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.LevelNumber - 1;
                rotation = particle.transform.localRotation;
            }
            else
            {
                levelIndex = Singleton<DordaTo>.Instance.memoryCard.progression.FarthestLevelFinished(Singleton<MapFSM>.Instance.pathDrawer.name, "coreMemories");
                rotation = Quaternion.identity;
            }

            currentLevel = levelIndex;

            var levelButton = Singleton<MapFSM>.Instance.pathDrawer.GetBaseFromLevelIndex(levelIndex);

            while (!continueLogicChain)
            {
                yield return null;
            }

            Singleton<MapFSM>.Instance.DisableInput(this);

            GameObject go = Instantiate(particle, levelButton.transform.position, rotation);
            go.transform.SetParent(transform);

            var destination = Singleton<MapFSM>.Instance.pathDrawer.GetCurrentHeroic().transform.position;
            var middlePoint = Vector3.Lerp(go.transform.position, destination, 0.5f);
            // The arc's control point sits halfway along, raised 3.6 units: from y 0 to y 10 it
            // sits at y 8.6.
            middlePoint = new Vector3(middlePoint.x, middlePoint.y + 3.6f, middlePoint.z);

            MoveParticles(delayTime, timeToReach, go.transform, middlePoint, destination);
            AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_launched");

            OnAddedMemoryShard?.Invoke();

            // The 8-second timer starts at launch. Any coroutines still pending then are stopped
            // by OnDestroy, which also clears the camera's lockAutoMove.
            Destroy(gameObject, 8f);
            LaunchFinishAsyncExecution();
        }

        private void MoveParticles(float delayTime, float timeToReach, Transform origin, Vector3 middlePoint, Vector3 destination)
        {
            Vector3 up = new Vector3(origin.position.x, origin.position.y + 1.5f, origin.position.z);

            Vector3[] path = { origin.position, up };
            // First comes a 0.2-second linear rise of 1.5 units; the main flight begins only when
            // it completes.
            origin.DOPath(path, 0.2f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.Linear).OnComplete(() =>
            {
                StartCoroutine(MoveToHeroic(delayTime, timeToReach, origin, middlePoint, destination));
            });
        }

        private IEnumerator MoveToHeroic(float delayTime, float timeToReach, Transform origin, Vector3 middlePoint, Vector3 destination)
        {
            yield return new WaitForSeconds(delayTime);

            Vector3 up = new Vector3(origin.position.x, origin.position.y + 0.5f, origin.position.z);
            Vector3 heroic = new Vector3(destination.x, destination.y + 0.45f, destination.z);

            Vector3[] path = { up, middlePoint, heroic };
            // Curved flight through the raised midpoint to 0.45 units above the heroic node,
            // accelerating with InCubic over timeToReach.
            origin.DOPath(path, timeToReach, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InCubic).OnComplete(() =>
            {
                StartCoroutine(LaunchParticle(heroic));
            });

            // The camera starts moving to the first heroic node 0.35 seconds into the flight,
            // while the particle is still travelling.
            yield return new WaitForSeconds(0.35f);

            Singleton<MapFSM>.Instance.moveCameraBehaviour.StartAutoMove(Singleton<DordaTo>.Instance.configuration.progression.GetNodeDistance(Singleton<MapFSM>.Instance.pathDrawer.name, LevelDataController.GetFirstHeroic(Singleton<DordaTo>.Instance.gameLevels, Singleton<MapFSM>.Instance.pathDrawer.name)), 1f); 
        }

        private IEnumerator LaunchParticle(Vector3 destination)
        {
            GameObject go = Instantiate(particleCollect, destination, Quaternion.identity);
            go.transform.SetParent(transform);
            AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_reached");

            yield return new WaitForSeconds(1.1f);

            // After the collect effect has played for 1.1 seconds, the camera returns to the
            // starting level's node and the input disabled in LogiChain is restored.
            Singleton<MapFSM>.Instance.moveCameraBehaviour.StartAutoMove(Singleton<DordaTo>.Instance.configuration.progression.GetNodeDistance(Singleton<MapFSM>.Instance.pathDrawer.name, currentLevel), 1f);
            Singleton<MapFSM>.Instance.EnableInput(this);
        }
    }
}
