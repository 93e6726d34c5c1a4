/*
 * Runs a desert-crossing scene in which Rey advances toward a target point as metal blockers are
 * destroyed, and a sandstorm strikes whenever a blocker regenerates. The actor loaders supply
 * Rey's animator, and both loaded actors add their renderers to the recolor lists. Every destroyed
 * tile goes through the turn director's LockDestroyTurn, whose callback decides whether to take a
 * step. Steps that arrive while Rey is walking are queued and consumed one per walk cycle by
 * StopWalking. Wind audio starts in Awake, and the stop event is sent in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;
using DG.Tweening;
using DG.Tweening.Core;


namespace ObnoNex.Game.WorldRepresentation.Layout.Jakku
{
    public class JakkuCrossingDesertController : MonoBehaviour
    {
        [Header("Load Actors")]
        [SerializeField]
        private ActorLoader reyLoader;
        [SerializeField]
        private ActorLoader teedoLoader;
        [SerializeField]
        private Animator reyAnimator;
        /// <summary>
        /// The load callbacks are kept in fields so that OnDestroy can remove the same delegates it
        /// added.
        /// </summary>
        private Action<GameObject> loadRey;
        private Action<GameObject> loadTeedo;

        [Space(5)]
        [Header("Rey Behaviour")]
        [SerializeField]
        private Transform displacementOrigin;
        [SerializeField]
        private Transform displacementEnd;
        [SerializeField]
        private AnimationCurve speedCurve;
        [SerializeField]
        private AnimationClip walkAnimation;

        [Space(5)]
        [Header("Storm Behaviour")]
        [SerializeField]
        private ParticleSystem sandStorm;
        [SerializeField]
        private SpriteRenderer[] backgroundSprites;
        [SerializeField]
        private Gradient[] backgroundGradients;

        [SerializeField]
        private List<SkinnedMeshRenderer> skinnedRenderers;
        [SerializeField]
        private List<MeshRenderer> renderers;
        [SerializeField]
        private Gradient colorGradient;
        [SerializeField, Range(0f, 1f)]
        private float colorBlend;
        [SerializeField]
        private string windAudioEvent;
        [SerializeField]
        private string stopWindAudioEvent;
        [SerializeField]
        private string stormAudioEvent;

        private bool isWalking;
        private int queuedSteps;

        private Color currentColor;

        private float startTime;
        [SerializeField]
        private float maxSpeed = 0.5f;
        private float speed = 1f;

        private void Awake()
        {
            loadRey = (instance) =>
            {
                // Walk moves this animator's transform, so Rey has to load before any step can
                // move him.
                reyAnimator = instance.GetComponent<Animator>();
                skinnedRenderers.AddRange(instance.GetComponentsInChildren<SkinnedMeshRenderer>());
                renderers.AddRange(instance.GetComponentsInChildren<MeshRenderer>());
            };

            loadTeedo = (instance) =>
            {
                skinnedRenderers.AddRange(instance.GetComponentsInChildren<SkinnedMeshRenderer>());
                renderers.AddRange(instance.GetComponentsInChildren<MeshRenderer>());
            };

            if (reyLoader) reyLoader.OnLoadedActor += loadRey;
            if (teedoLoader) teedoLoader.OnLoadedActor += loadTeedo;

            BlockerTile.OnHasBlockerRegenerated += HandleOnHasBlockerRegenerated;
            Match3TurnDirector.OnAnyTileDestroyed += HandleOnQuickSandTileDestroyed;
            Match3Logic.OnWinGame += HandleOnWinGame;
            AudioEventsBroadcaster.SendAudioEvent(windAudioEvent, MasterSoundManager.EventOption.PLAY, null);
        }

        private void OnDestroy()
        {
            if (reyLoader) reyLoader.OnLoadedActor -= loadRey;
            if (teedoLoader) teedoLoader.OnLoadedActor -= loadTeedo;

            AudioEventsBroadcaster.SendAudioEvent(stopWindAudioEvent, MasterSoundManager.EventOption.PLAY, null);

            BlockerTile.OnHasBlockerRegenerated -= HandleOnHasBlockerRegenerated;
            Match3TurnDirector.OnAnyTileDestroyed -= HandleOnQuickSandTileDestroyed;
            Match3Logic.OnWinGame -= HandleOnWinGame;
        }

        private void DoTweenAmbientColor()
        {
            // Each storm hit eases colorBlend from 0 to 1 over three seconds.
            DOTween.To(new DOSetter<float>(value => { colorBlend = value; }), 0f, 1f, 3f);
        }

        private void HandleOnQuickSandTileDestroyed(AbstractTile tile)
        {
            Match3Manager match3Manager = Singleton<Match3Manager>.Instance;
            // The lock is requested for every destroyed tile, and the metal-blocker filter runs
            // later, inside TileDestroyed, when the callback fires.
            match3Manager.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, () => { TileDestroyed(tile); });
        }

        private void HandleOnHasBlockerRegenerated(BlockerTile tile)
        {
            DoSandStormHit();
        }

        /// <summary>
        /// The handler is removed until the end of the frame, so further blocker regenerations in
        /// that same frame do not retrigger the storm.
        /// </summary>
        private IEnumerator Resubscribe()
        {
            BlockerTile.OnHasBlockerRegenerated -= HandleOnHasBlockerRegenerated;
            yield return new WaitForEndOfFrame();
            BlockerTile.OnHasBlockerRegenerated += HandleOnHasBlockerRegenerated;
        }

        private void HandleOnWinGame()
        {
            reyAnimator.SetTrigger("Win");
        }

        private void DoSandStormHit()
        {
            reyAnimator.SetTrigger("Hit");
            AudioEventsBroadcaster.SendAudioEvent(stormAudioEvent, MasterSoundManager.EventOption.PLAY, null);
            StartCoroutine(Resubscribe());
            sandStorm.Play();
            DoTweenAmbientColor();
        }

        /// <summary>
        /// Only metal blocker tiles move Rey. A step that arrives mid-walk is counted in
        /// queuedSteps instead of starting a second walk.
        /// </summary>
        private void TileDestroyed(AbstractTile tile)
        {
            if (!(tile is MetalBlockerTile))
                return;

            if (isWalking)
                queuedSteps++;
            else
                DoStep();
        }

        /// <summary>
        /// StartWalking may return early, either because Rey is already walking or because he is
        /// near the end. StopWalking is still handed to RenneZoUtils.Invoke with the walk clip
        /// length, and that is how queued steps get consumed while a walk continues.
        /// </summary>
        private void DoStep()
        {
            StartWalking();
            Singleton<RenneZoUtils>.Instance.Invoke(this, StopWalking, walkAnimation.length, false);
        }

        private void StartWalking()
        {
            if (isWalking || IsClose())
                return;

            reyAnimator.SetBool("Walk", true);
            isWalking = true;
            startTime = Time.timeSinceLevelLoad;
            StartCoroutine(Walk());
        }

        /// <summary>
        /// A squared distance under 0.5 means Rey is within about 0.71 units of displacementEnd.
        /// </summary>
        private bool IsClose()
        {
            // Measures the position of reyAnimator's transform, which is the one Walk moves.
            return (reyAnimator.transform.position - displacementEnd.position).sqrMagnitude < 0.5f;
        }

        /// <summary>
        /// Moves along the fixed direction from origin to end. The speed curve is sampled at the
        /// elapsed fraction of the walk clip, and that fraction wraps back to zero every clip
        /// length. For example, with a 1 s clip, 0.25 s elapsed, a curve value of 0.8 and a
        /// maxSpeed of 0.5, Rey moves at 0.4 units per second. The loop ends once isWalking is
        /// cleared.
        /// </summary>
        private IEnumerator Walk()
        {
            Vector3 direction = (displacementEnd.position - displacementOrigin.position).normalized;
            while (isWalking)
            {
                yield return null;
                if (Time.timeSinceLevelLoad - startTime > walkAnimation.length)
                {
                    startTime = Time.timeSinceLevelLoad;
                }
                speed = speedCurve.Evaluate((Time.timeSinceLevelLoad - startTime) / walkAnimation.length) * maxSpeed;

                reyAnimator.transform.position += direction * speed * Time.deltaTime;

                if (IsClose())
                {
                    StopWalking();
                }
            }
        }

        /// <summary>
        /// With steps queued, walking is not stopped: one step is consumed and DoStep is called
        /// again. For example, two blockers destroyed mid-walk keep Rey moving for two more clip
        /// lengths before Walk is set to false.
        /// </summary>
        private void StopWalking()
        {
            if (isWalking && queuedSteps <= 0)
            {
                reyAnimator.SetBool("Walk", false);
                isWalking = false;
            }

            if (queuedSteps > 0)
            {
                queuedSteps--;
                DoStep();
            }
        }
    }
}
