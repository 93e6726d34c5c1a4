using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ElmeNex.Engine.Splashes
{
    /// <summary>
    /// Shows the splash screens of the first scene one after another, then loads the next scene. The next
    /// scene comes from its bundle when bundleName names a bundle already downloaded (and the bundle
    /// manifest is known); otherwise alternativeScene is loaded, or nextLevelName when there is no
    /// alternative. The FTUE may change the three names while the splashes run.
    /// </summary>
    public class SplashesLauncher : MonoBehaviour
    {
        public static event Action OnStartSplashes;
        public static event Action OnFinishSplashes;

        [Header("Splashes")]
        public GameObject[] splashes;
        public float splashTime = 2f;

        [Header("Next scene")]
        public string nextLevelName;
        public string alternativeScene;
        public string bundleName;

        private IEnumerator Start()
        {
            for (int i = 0; i < splashes.Length; i++)
            {
                splashes[i].SetActive(false);
            }

            if (OnStartSplashes != null)
            {
                OnStartSplashes();
            }

            for (int i = 0; i < splashes.Length; i++)
            {
                splashes[i].SetActive(true);
                yield return new WaitForSeconds(splashTime);
                splashes[i].SetActive(false);
            }

            if (OnFinishSplashes != null)
            {
                OnFinishSplashes();
            }

            yield return StartCoroutine(LoadNextScene());
        }

        private IEnumerator LoadNextScene()
        {
            bool bundleReady = !string.IsNullOrEmpty(bundleName) && PlayerPrefs.GetInt(bundleName, 0) == 1
                && GalsaTec.IsInstanceValid && GalsaTec.Instance.ManifestDownloaded;

            if (bundleReady)
            {
                yield return StartCoroutine(GalsaTec.Instance.LoadLevelAsync(bundleName, nextLevelName, false));
            }
            else
            {
                SceneManager.LoadScene(string.IsNullOrEmpty(alternativeScene) ? nextLevelName : alternativeScene);
            }
        }
    }
}
