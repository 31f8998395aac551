// Stand-in for the Unity engine's rendering side: an orthographic Camera, Texture2D, Sprite,
// SpriteRenderer, SpriteMask, Animator (parameters and scene-given clip events) and ParticleSystem.
// Nothing is drawn; `screen` in PlayerLoop prints what these hold.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public Color backgroundColor;
        public int cullingMask = -1;

        /// <summary>
        /// The first enabled Camera found is returned here; Unity's Camera.main returns only an
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return Object.FindObjectOfType<Camera>(); }
        }

        float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                c.y + (position.y - Screen.height / 2f) * UnitsPerPixel, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width / 2f,
                (position.y - c.y) / UnitsPerPixel + Screen.height / 2f, position.z - c.z);
        }
    }

    public enum TextureFormat
    {
        Alpha8,
        RGBA32
    }

    public class Texture2D : Object
    {
        Color32[] pixels;

        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public void SetPixels32(Color32[] colors)
        {
            Array.Copy(colors, pixels, pixels.Length);
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        /// <summary>
        /// Empty here, as the pixel array is all the texture holds; Unity uploads the pixels to the
        /// GPU on Apply.
        /// </summary>
        public void Apply()
        {
        }
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture.name };
        }
    }

    public enum SpriteMaskInteraction
    {
        None,
        VisibleInsideMask,
        VisibleOutsideMask
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public bool flipX;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public SpriteMaskInteraction maskInteraction;
    }

    public class SpriteMask : Behaviour
    {
        public Sprite sprite;
    }

    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>An animation clip event given by the scene: setting the trigger sends the function.</summary>
    [Serializable]
    public class AnimatorClipEvent
    {
        public string trigger;
        public string function;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public List<AnimatorClipEvent> clipEvents = new List<AnimatorClipEvent>();

        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        internal readonly List<string> triggers = new List<string>();

        public void AddClipEvent(string trigger, string function)
        {
            clipEvents.Add(new AnimatorClipEvent { trigger = trigger, function = function });
        }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }

        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) && v is int i ? i : 0; }

        public void SetTrigger(string name)
        {
            triggers.Remove(name);
            triggers.Add(name);
            // Clip events are sent at once here; in Unity an animation event runs later, when clip
            // playback reaches its time.
            foreach (var e in clipEvents.ToArray())
            {
                if (e.trigger == name)
                {
                    gameObject.SendMessage(e.function);
                }
            }
        }
    }

    public class ParticleSystem : Component
    {
        public class ShapeModule
        {
            public Vector3 scale { get; set; } = Vector3.one;
        }

        public class CollisionModule
        {
            readonly Dictionary<int, Transform> planes = new Dictionary<int, Transform>();

            public void SetPlane(int index, Transform plane)
            {
                planes[index] = plane;
            }
        }

        readonly ShapeModule shapeModule = new ShapeModule();
        readonly CollisionModule collisionModule = new CollisionModule();

        public ShapeModule shape { get { return shapeModule; } }
        public CollisionModule collision { get { return collisionModule; } }
        public int particleCount { get; private set; }

        public void Emit(int count)
        {
            particleCount += count;
        }

        public void Play()
        {
            // Play adds one particle here; in Unity it starts the system, which then emits by its
            // emission settings over later frames.
            particleCount++;
        }
    }
}
