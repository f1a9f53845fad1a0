// Stand-ins for the engine's assets and media: Sprite, Texture2D, Material, Font, AudioClip,
// AudioSource (keeps what it plays), Animator (keeps the state that Play set), Camera, Canvas.
// Missing art is a blank placeholder named after its path.
namespace UnityEngine
{
    public class Texture : Object { public int width { get; set; } public int height { get; set; } }
    public class Texture2D : Texture { }
    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "sprite" : texture.name };
        }

        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
    }
    public class Material : Object { public Color color { get; set; } = Color.white; }
    public class Font : Object { }
    public class AudioClip : Object { public float length { get; set; } }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        /// <summary>What the source played last with PlayOneShot.</summary>
        public AudioClip lastOneShot { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, since nothing here ends playback when the
        /// clip's length has passed; in Unity it turns false once the clip finishes.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { lastOneShot = clip; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
    }

    public sealed class Animator : Behaviour
    {
        string state_ = string.Empty;
        public float speed { get; set; } = 1f;
        /// <summary>The state that Play set last.</summary>
        public string CurrentState { get { return state_; } }
        public void Play(string stateName) { state_ = stateName; Engine.OnAnimatorPlay(this, stateName); }
        public void Play(string stateName, int layer) { Play(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }
        /// <summary>
        /// The parameter setters do nothing in this stub, so they never drive a transition; Unity
        /// stores the values and its state machine reacts to them.
        /// </summary>
        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }
        public void SetFloat(string name, float value) { }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Gives the first live Camera of any tag, whereas Unity's main is the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        // orthographic: the screen's height spans 2 * orthographicSize world units, centred on the camera
        float units_per_pixel { get { return 2f * orthographicSize / Screen.height; } }
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 d = (p - transform.position) / units_per_pixel; return new Vector3(d.x + Screen.width / 2f, d.y + Screen.height / 2f, 0); }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 w = transform.position + new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, 0) * units_per_pixel;
            w.z = transform.position.z + p.z;
            return w;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public int sortingOrder { get; set; }
    }
}
