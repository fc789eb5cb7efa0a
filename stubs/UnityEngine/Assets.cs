// Stand-in for Unity's assets, sound, sprites and UI (TextAsset, Resources, AudioClip, AudioSource,
// Sprite, SpriteRenderer, CanvasRenderer, CanvasGroup, UI.Text), written for this project: nothing is
// decoded, heard or drawn. Resources are the files under the game's Resources folder, copied beside
// the program by the build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public static class Resources
    {
        // 拡張子を問わずパスのファイルを探す。無ければ null
        public static T Load<T>(string path) where T : Object
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            var asset = typeof(T) == typeof(TextAsset) ? new TextAsset(File.ReadAllText(file)) : (Object)Activator.CreateInstance(typeof(T));
            asset.name = path;
            return (T)asset;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        // 鳴らしたものを記録する（ホストとテストが見る）
        public List<AudioClip> played { get; } = new List<AudioClip>();
        public void PlayOneShot(AudioClip clip) => played.Add(clip);
        public void Play() => played.Add(clip);
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1;
        public void SetAlpha(float alpha) => this.alpha = alpha;
        public float GetAlpha() => alpha;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}
