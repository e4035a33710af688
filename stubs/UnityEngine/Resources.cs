// Stand-in for UnityEngine's Resources, text assets, asynchronous operations and scene loading (Unity is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    // Assets are files under Assets/Resources (see Player.ResourcesRoot): Load<T>("Data/actions")
    // reads Assets/Resources/Data/actions.<ext>. Text files become TextAssets, audio files
    // AudioClips (a .wav header gives the length), any other file a blank asset of the asked
    // type. A missing file gives null. Each asset is loaded once and then returned again.
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".xml" };
        static readonly string[] AudioExtensions = { ".wav" };

        static readonly Dictionary<(Type, string), Object> cache_ = new Dictionary<(Type, string), Object>();

        public static T Load<T>(string path) where T : Object
        {
            if (path == null) return null;
            if (cache_.TryGetValue((typeof(T), path), out Object cached) && cached) return (T)cached;
            var asset = (T)LoadFile(typeof(T), path);
            if (asset != null) cache_[(typeof(T), path)] = asset;
            return asset;
        }

        // Finishes on the next frame.
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest(Load<T>(path));
        }

        static Object LoadFile(Type type, string path)
        {
            string root = Player.ResourcesRoot ?? FindRoot();
            if (root == null) return null;
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            string stem = Path.GetFileName(path);
            if (stem.Length == 0 || !Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir, stem + ".*")
                .Where(f => Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToArray();
            if (type == typeof(TextAsset))
            {
                string file = files.FirstOrDefault(f => TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = stem };
            }
            if (type == typeof(AudioClip))
            {
                string file = files.FirstOrDefault(f => AudioExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
                return file == null ? null : AudioClip.FromFile(stem, file);
            }
            if (files.Length == 0) return null;
            Object asset;
            if (type == typeof(GameObject))
            {
                var go = new GameObject(stem);
                go.SetActive(false);
                return go;
            }
            if (type == typeof(Material)) asset = new Material((Shader)null);
            else if (type == typeof(Texture2D) || type == typeof(Texture)) asset = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            else asset = (Object)Activator.CreateInstance(type, true);
            asset.name = stem;
            return asset;
        }

        // The first Assets/Resources in the current directory or above it.
        static string FindRoot()
        {
            for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "Assets", "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        readonly string text_;

        public TextAsset(string text)
        {
            text_ = text ?? "";
            name = "";
        }

        public string text => text_;
    }

    // Finishes after a number of frames stepped by the frame pump; progress rises evenly to 1.
    public class AsyncOperation
    {
        readonly int frames_;
        int framesDone_;
        readonly Action completed_;

        internal AsyncOperation(int frames, Action completed)
        {
            frames_ = System.Math.Max(0, frames);
            completed_ = completed;
            if (frames_ == 0) Finish();
            else Player.operations_.Add(this);
        }

        public bool allowSceneActivation { get; set; } = true;

        public bool isDone { get; private set; }

        public float progress { get; private set; }

        internal void Tick()
        {
            if (isDone) return;
            framesDone_++;
            progress = (float)framesDone_ / frames_;
            if (framesDone_ >= frames_) Finish();
        }

        void Finish()
        {
            progress = 1f;
            isDone = true;
            completed_?.Invoke();
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly Object asset_;

        internal ResourceRequest(Object asset) : base(1, null)
        {
            asset_ = asset;
        }

        public Object asset => asset_;
    }
}

namespace UnityEngine.SceneManagement
{
    // Loads nothing: the operation finishes after Player.SceneLoadFrames frames and then raises
    // Player.SceneLoaded with the scene name.
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return new AsyncOperation(Player.SceneLoadFrames, () => Player.OnSceneLoaded(sceneName));
        }
    }

    public enum LoadSceneMode
    {
        Additive,
    }
}
