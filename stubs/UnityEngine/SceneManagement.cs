// Stand-in for UnityEngine.SceneManagement: build-indexed scenes that hold only what the host builds.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        internal int _handle;

        public int buildIndex => _handle >= 0 ? _handle : -1;

        public string name => _handle >= 0 ? SceneManager.NameOf(_handle) : _handle == SceneManager.DontDestroyHandle ? "DontDestroyOnLoad" : null;
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -2, TemplateHandle = -3;
        private static string[] _names = Enumerable.Range(0, 10).Select(i => "Scene" + i).ToArray();
        private static AsyncOperation _loading;
        private static int _loadingIndex;

        internal static int ActiveHandle { get; private set; }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in addition: names the scenes of the build, index by index.</summary>
        public static void SetBuildScenes(params string[] names) { _names = names; }

        internal static string NameOf(int index) { return index < _names.Length ? _names[index] : null; }

        public static Scene GetActiveScene() { return new Scene { _handle = ActiveHandle }; }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= _names.Length)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
                return null;
            }
            _loading = new AsyncOperation();
            _loadingIndex = sceneBuildIndex;
            return _loading;
        }

        /// <summary>Each frame a pending load gains 0.3 progress; held activation stops it at 0.9.</summary>
        internal static void Tick()
        {
            AsyncOperation op = _loading;
            if (op == null) return;
            op._progress = Mathf.Min(op._progress + 0.3f, 0.9f);
            if (op._progress < 0.9f || !op.allowSceneActivation) return;
            _loading = null;
            foreach (GameObject go in GameObject._all.ToArray())
            {
                if (go.transform._parent == null && go._scene >= 0) go.DestroyNow();
            }
            // The new scene starts empty because nothing is built from it here; Unity creates the
            // objects saved in the scene.
            ActiveHandle = _loadingIndex;
            op._progress = 1f;
            op._done = true;
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            sceneLoaded = null; // a new run has no listeners
            _loading = null;
            ActiveHandle = 0;
        }
    }
}
