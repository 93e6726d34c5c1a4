/*
 * Looks up the tutorial items configured for a scene in a TutorialsDataJson kept by reference.
 */
using Core.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Json.Areas
{
    public class Tutorials
    {        
        #region members
        private TutorialsDataJson data;
        #endregion

        #region constructors
        public Tutorials(TutorialsDataJson data)
        {
            this.data = data;
        }
        #endregion

        #region methods
        /// <summary>
        /// Exact, case-sensitive scene match; the first entry wins, and its tutorialItems are
        /// returned in a new list. Null covers no data, an empty name, no scenes array and no
        /// match, while a matched scene with no items gives an empty list.
        /// </summary>
        public List<string> GetTutorialsForScene(string sceneName)
        {
            if (data == null || String.IsNullOrEmpty(sceneName))
                return null;
            
            SceneTutorials[] scenes = data.scenesTutorials;
            if (scenes == null)
                return null;

            List<string> tutorialsForScene = new List<string>();
            for (int i = 0; i < scenes.Length; i++)
            {
                SceneTutorials st = scenes[i];

                if (sceneName == st.scene)
                {
                    tutorialsForScene.AddRange(st.tutorialItems);
                    return tutorialsForScene;
                }

            }
            return null;
        }
        #endregion
    }
}
