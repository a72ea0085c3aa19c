// Stand-in for the Unity engine's scene loading (not Unity itself): scene files are not written,
// so the host registers a builder in code for each scene name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pending;
        internal static bool loading;

        /// <summary>The host's part: what the scene file of that name would hold.</summary>
        public static void AddScene(string sceneName, Action build) => builders[sceneName] = build;

        /// <summary>The scene loads at the end of the frame, as the engine's does.</summary>
        public static void LoadScene(string sceneName)
        {
            if (builders.ContainsKey(sceneName))
                pending = sceneName;
            else
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }

        /// <summary>Destroys the roots not kept by DontDestroyOnLoad, builds the scene, then wakes its objects.</summary>
        internal static void LoadPending()
        {
            if (pending == null)
                return;
            string sceneName = pending;
            pending = null;
            foreach (var gameObject in GameObject.objects.Where(g => g.transform.parent is null && !g.persistent).ToList())
                gameObject.Kill();
            var before = GameObject.objects.ToList();
            loading = true;
            try
            {
                builders[sceneName]();
            }
            finally
            {
                loading = false;
            }
            foreach (var gameObject in GameObject.objects.Except(before).Where(g => g.transform.parent is null).ToList())
                gameObject.Activate();
        }
    }
}
