// Stand-in for Unity's art, sound, rendering and camera types (UnityEngine): named placeholders
// that keep what they are given. Nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object { }
    public class Material : Object { }
    public class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public Material[] sharedMaterials { get; set; } = new Material[0];
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>Keeps the triggers it was given, last one last.</summary>
    public class Animator : Behaviour
    {
        public List<string> Triggers { get; } = new List<string>();

        public void SetTrigger(string name) => Triggers.Add(name);
    }

    /// <summary>Records what it plays through the stand-ins' printer.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying turns true whenever a clip is set and never returns to false, since
            // nothing plays; in Unity it becomes false when the clip ends.
            isPlaying = clip != null;
            Engine.Print(string.Format("AudioSource. {0} plays {1}, volume {2:0.##}{3}.", name, clip?.name, volume, mute ? ", muted" : string.Empty));
        }

        public void PlayOneShot(AudioClip audioClip, float volumeScale = 1)
        {
            Engine.Print(string.Format("AudioSource. {0} plays {1}, volume {2:0.##}{3}.", name, audioClip?.name, volume * volumeScale, mute ? ", muted" : string.Empty));
        }
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public class Light : Behaviour
    {
        public LightShadows shadows { get; set; }
    }

    /// <summary>An orthographic camera looking along z; the first one made is the main camera.</summary>
    public class Camera : Behaviour
    {
        private static Camera _main;

        public static Camera main => _main;

        public float orthographicSize = 5;

        /// <summary>
        /// Unity's Camera.main is the first enabled camera tagged MainCamera; here it is just the
        /// first Camera constructed.
        /// </summary>
        public Camera()
        {
            if (_main == null)
            {
                _main = this;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var relative = position - transform.position;
            var halfHeight = orthographicSize;
            var halfWidth = orthographicSize * Screen.width / Screen.height;
            return new Vector3((relative.x / halfWidth + 1) / 2f * Screen.width, (relative.y / halfHeight + 1) / 2f * Screen.height, relative.z);
        }
    }
}
