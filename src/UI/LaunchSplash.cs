/*
 * Shows a splash sequence while the next scene loads in the background; the object survives scene
 * changes through DontDestroyOnLoad. Start begins LoadSceneAsync with activation held back and
 * shows the first sprite. After each in-animation the sprite idles, then the "out" trigger fires.
 * When the out-animation ends, the array shifts by one and the next sprite animates in; with none
 * left, the object is destroyed. The last sprite leaves only once loading is ready, and it
 * releases scene activation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace UI
{
    public class LaunchSplash : MonoBehaviour
    {
        public float idleTime = 1;

        public Sprite[] textures;
        public bool tapToSkip;
        public Image splashImage;
        public string nextSceneName;

        private bool startLoadNextScene;
        private Animator myAnimator;
        private AsyncOperation async;

        private void Awake()
        {
            myAnimator = gameObject.GetComponent<Animator>();

            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            StartCoroutine(LoadGame(LevelToLoad()));
            splashImage.sprite = textures[0];
        }

        private void AnimationInEnded()
        {
            StartCoroutine(AnimationIdle());
        }

        private void AnimationOutStart()
        {
            if (textures.Length == 1)
            {
                startLoadNextScene = true;

                // While allowSceneActivation is false, Unity's async load stops at 0.9 progress,
                // so 0.9 means the scene is ready. Until then this method retries every 0.05 s.
                if (async.progress >= 0.9f)
                {
                    myAnimator.SetTrigger("out");
                }
                else
                {
                    Invoke("AnimationOutStart", 0.05f);
                }
            }
            else
            {
                myAnimator.SetTrigger("out");
            }
        }

        private void AnimationOutEnded()
        {
            // Shifts the sprites left and drops the last slot; for example, [A,B,C] becomes [B,C].
            for (var i = 1; i < textures.Length; i++)
            {
                textures[i - 1] = textures[i];
            }

            System.Array.Resize(ref textures, textures.Length - 1);

            if (textures.Length > 0)
            {
                splashImage.sprite = textures[0];
                myAnimator.SetTrigger("in");
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private IEnumerator AnimationIdle()
        {
            // The last sprite waits only 0.2 s before trying to leave, while earlier ones wait
            // idleTime.
            Invoke("AnimationOutStart", textures.Length == 1 ? 0.2f : idleTime);

            while (IsInvoking("AnimationOutStart"))
            {
                yield return null;
                
                // When tapToSkip is on, a tap replaces the pending call with an immediate one.
                if (tapToSkip && Input.GetMouseButtonDown(0))
                {
                    CancelInvoke("AnimationOutStart");
                    AnimationOutStart();
                }
            }
        }

        private IEnumerator LoadGame(string levelName)
        {
            async = SceneManager.LoadSceneAsync(levelName);
            async.allowSceneActivation = false;

            while (startLoadNextScene == false)
            {
                yield return null;
            }

            async.allowSceneActivation = true;
            yield return async;
        }

        private string LevelToLoad()
        {
            return nextSceneName;
        }
    }
}
