// Stand-in for Unity's scene management (UnityEngine.SceneManagement): scenes registered by
// build index with the host (Engine.RegisterScene), loaded on the next frame and unloaded at the
// end of the frame. Own code from Unity's documented behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Engine.SceneData data;

        internal Scene(Engine.SceneData data) { this.data = data; }

        public string name { get { return data == null ? null : data.name; } }
        public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }
        public bool isLoaded { get { return data != null && data.loaded; } }

        public bool IsValid() { return data != null; }

        public static bool operator ==(Scene a, Scene b) { return ReferenceEquals(a.data, b.data); }
        public static bool operator !=(Scene a, Scene b) { return !ReferenceEquals(a.data, b.data); }
        public override bool Equals(object other) { return other is Scene && this == (Scene)other; }
        public override int GetHashCode() { return data == null ? 0 : data.GetHashCode(); }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// A public field that any caller can set, whereas Unity's isDone is a read-only property
        /// that the engine updates.
        /// </summary>
        public bool isDone;
    }

    public static class SceneManager
    {
        internal static List<Engine.SceneData> loaded = new List<Engine.SceneData>();
        internal static Engine.SceneData active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount { get { return loaded.Count; } }

        public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }

        public static Scene GetActiveScene() { return new Scene(active); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene is not loaded.");
            active = scene.data;
            return true;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.QueueLoad(sceneBuildIndex, mode);
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded || scene.data.unloading)
                return null;
            scene.data.unloading = true;
            return new AsyncOperation();
        }

        internal static void RaiseLoaded(Engine.SceneData scene, LoadSceneMode mode)
        {
            if (sceneLoaded != null)
                sceneLoaded(new Scene(scene), mode);
        }

        internal static void Reset()
        {
            loaded.Clear();
            active = null;
            sceneLoaded = null;
        }
    }
}
