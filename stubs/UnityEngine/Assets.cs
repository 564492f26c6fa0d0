// Stand-in for the Unity engine: Resources (files under Resources/ beside the program), text assets, textures and
// sounds read from their headers, and audio sources that print a line instead of playing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public class AsyncOperation { }

    public static class Resources
    {
        internal static Dictionary<string, Object> mCache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string[] parts = path.Replace('\\', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            string dir = Folder(string.Join("/", parts, 0, parts.Length - 1));
            if (dir == null) return null;
            string name = parts[parts.Length - 1];
            foreach (StringComparison cmp in new StringComparison[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                foreach (string f in Directory.GetFiles(dir))
                    if (string.Equals(Path.GetFileNameWithoutExtension(f), name, cmp) && Fits(f, type)) return LoadFile(f);
            return null;
        }

        public static Object[] LoadAll(string folder, Type type)
        {
            string dir = Folder(folder);
            if (dir == null) return new Object[0];
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            List<Object> result = new List<Object>();
            foreach (string f in files)
                if (Fits(f, type)) result.Add(LoadFile(f));
            return result.ToArray();
        }

        /// <summary>
        /// Nothing is unloaded in this stub, and every loaded asset stays in mCache, while Unity
        /// frees assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        // The folder under Resources/, each part matched exactly first, then ignoring case (Unity ignores case).
        static string Folder(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string part in path.Replace('\\', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Directory.Exists(dir)) return null;
                string next = Path.Combine(dir, part);
                if (!Directory.Exists(next))
                    next = Array.Find(Directory.GetDirectories(dir), d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (next == null) return null;
                dir = next;
            }
            return Directory.Exists(dir) ? dir : null;
        }

        static Type AssetType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".xml": case ".txt": case ".bytes": return typeof(TextAsset);
                case ".png": return typeof(Texture2D);
                case ".wav": return typeof(AudioClip);
            }
            return null;
        }
        static bool Fits(string file, Type type) { Type t = AssetType(file); return t != null && type.IsAssignableFrom(t); }

        static Object LoadFile(string file)
        {
            Object result;
            if (mCache.TryGetValue(file, out result) && result != null) return result;
            byte[] data = File.ReadAllBytes(file);
            Type t = AssetType(file);
            if (t == typeof(TextAsset))
                result = new TextAsset { bytes = data };
            else if (t == typeof(Texture2D))
                result = new Texture2D { width = data.Length >= 24 ? BigEndian(data, 16) : 0, height = data.Length >= 24 ? BigEndian(data, 20) : 0 };
            else
                result = new AudioClip { length = WavLength(data) };
            result.name = Path.GetFileNameWithoutExtension(file);
            mCache[file] = result;
            return result;
        }
        static int BigEndian(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

        // Seconds: the size of the "data" chunk over the byte rate of the "fmt " chunk.
        static float WavLength(byte[] d)
        {
            int byteRate = 0, dataSize = 0;
            for (int i = 12; i + 8 <= d.Length; )
            {
                string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
                int size = BitConverter.ToInt32(d, i + 4);
                if (id == "fmt " && i + 16 <= d.Length) byteRate = BitConverter.ToInt32(d, i + 16);
                if (id == "data") dataSize = size;
                i += 8 + size + (size & 1);
                if (size < 0) break;
            }
            return byteRate > 0 ? (float)dataSize / byteRate : 0;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    // No sound device: Play prints a line; isPlaying lasts the clip's length in game time (for ever when looping).
    public class AudioSource : Behaviour
    {
        float mStart;
        bool mPlaying;
        float mVolume = 1;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get { return mVolume; } set { mVolume = Mathf.Clamp01(value); } }
        /// <summary>
        /// Here time keeps growing for a looping clip, while Unity's time wraps to the position
        /// within the clip.
        /// </summary>
        public float time { get { return mPlaying ? Time.time - mStart : 0; } }
        public bool isPlaying
        {
            get { return mPlaying && clip != null && (loop || Time.time - mStart < clip.length); }
        }
        public void Play()
        {
            if (clip == null) return;
            mPlaying = true;
            mStart = Time.time;
            Print(clip, volume, loop);
        }
        public void Stop() { mPlaying = false; }
        /// <summary>
        /// Pause acts as Stop in this stub and time falls to 0, while in Unity a paused source
        /// keeps its position and UnPause resumes it.
        /// </summary>
        public void Pause() { mPlaying = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) Print(clip, volume * volumeScale, false); }
        static void Print(AudioClip clip, float volume, bool loop)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound: {0} (volume {1:F2}{2})", clip.name, volume, loop ? ", loop" : ""));
        }
    }
}
