/*
 * Runs a short, self-closing free-fall window. Before each show, WindowPreShow instantiates the
 * winAnimation prefab. When the entry animation ends, a coroutine waits waitTime seconds and then
 * asks the WindowManager to navigate back. celebrationInstance holds the latest spawned animation.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
    public class FreeFallPanelWindowLogic : WindowLogic
    {
        #region references
		[Header("References")]
		[SerializeField] protected Transform panelTransform;
        public GameObject winAnimation;
        public float waitTime;
        #endregion

        #region private variables
        protected GameObject celebrationInstance;
        #endregion

        #region private/protected methods
        protected void Initialize()
        {
            InstantiateWinAnimation();
        }

        private void InstantiateFreeFallPicture()
        {
            string imagePath = string.Format("Game/Puzzles/Panels/{0}/FreeFall", Singleton<ObnoNex.blackBoard.BlackBoard>.Instance.chapterName.Split(' ')[0]);

            GameObject imgGameObject = Instantiate(Resources.Load(imagePath, typeof(GameObject)), transform.position, transform.rotation) as GameObject;

            if (!imgGameObject)
            {
                Debug.LogError("Could not load Objective Panel picture ");
            }
            else
            {
                imgGameObject.transform.SetParent(panelTransform);
                imgGameObject.GetComponent<RectTransform>().localScale = Vector3.one;
            }
        }

        private void InstantiateWinAnimation()
        {
            // Each call creates a new instance. The field keeps only the most recent one.
            celebrationInstance = Instantiate(winAnimation, new Vector3(12000, -1000, 0), Quaternion.identity);
            // Removing "(Clone)" gives the instance the same name as the prefab.
            celebrationInstance.name = celebrationInstance.name.Replace("(Clone)", string.Empty);
        }

        protected override void WindowAnimationEnded(Window window, GUIAnimationContext guiAnimationContext)
        {
            // Only the end of the entry animation starts the timed return. The base handler still
            // runs for every animation context.
            if (guiAnimationContext == GUIAnimationContext.Entry)
            {
                StartCoroutine(DelayedBack());
            }

            base.WindowAnimationEnded(window, guiAnimationContext);
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            // Initialize runs before the base pre-show, so the win animation already exists when
            // the window starts showing.
            Initialize();
            base.WindowPreShow(window, forward);
        }

        #endregion

        #region coroutines
        private IEnumerator DelayedBack()
        {
            yield return new WaitForSeconds(waitTime);

            // The return waits waitTime seconds after the entry animation, and then navigation
            // goes back with the ExecuteIfReady priority.
            Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
        }
        #endregion
    }
}
