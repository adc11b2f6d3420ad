// Stand-in for the Unity engine's scene loading: the host part registers how each scene is built;
// LoadScene replaces the scene at the end of the frame, keeping the objects marked with
// DontDestroyOnLoad. Written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();

        /// <summary>Host part: how the scene of that name is built.</summary>
        public static void Register(string name, Action build) { sScenes[name] = build; }

        public static void LoadScene(string name)
        {
            EngineLoop.afterFrame.Add(() =>
            {
                foreach (Transform root in EngineLoop.roots.ToArray())
                    if (!root.gameObject.keptOnLoad) EngineLoop.DestroyNow(root.gameObject);
                sScenes[name]();
            });
        }
    }
}
