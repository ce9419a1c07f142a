// Stand-in for the Unity engine: Animator, audio, physics, rendering components, SceneManagement, JsonUtility and attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public int intParameter;
        public float floatParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
        public float length;
        public AnimationClip() { }
        public AnimationEvent[] events { get { return eventList.ToArray(); } }
        public void AddEvent(AnimationEvent evt) { eventList.Add(evt); }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        public RuntimeAnimatorController() { }
    }

    // Plays one clip at a time (no state machine): the controller's first clip when its object becomes
    // active, another one through Play; clip events call their function on this object's scripts.
    public sealed class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        AnimationClip clip;
        float clipTime;
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public float speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; if (isActiveAndEnabled) PlayFirst(); }
        }

        void PlayFirst()
        {
            clip = controller != null && controller.animationClips.Length > 0 ? controller.animationClips[0] : null;
            clipTime = 0f;
        }

        internal override void EngineEnable() { PlayFirst(); }

        internal override void EngineAdvance(float dt)
        {
            if (clip == null) return;
            float from = clipTime;
            // clipTime never wraps at the clip's length, so each event fires at most once per Play
            // or enable, unlike a looping Unity clip, which fires its events on every loop.
            clipTime += dt * speed;
            if (clipTime <= from) return;
            AnimationClip playing = clip;
            foreach (AnimationEvent e in playing.events)
            {
                if (e.time < from || e.time >= clipTime || string.IsNullOrEmpty(e.functionName)) continue;
                Fire(e);
                if (!isActiveAndEnabled || playing != clip) break;
            }
        }

        void Fire(AnimationEvent e)
        {
            foreach (Component c in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = Engine.FindMessage(c.GetType(), e.functionName, true);
                // A script without the function is skipped, and nothing is logged when no script
                // has it, unlike Unity, which logs that the event has no receiver.
                if (m == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    Type t = ps[0].ParameterType;
                    if (t == typeof(string)) args = new object[] { e.stringParameter };
                    else if (t == typeof(int)) args = new object[] { e.intParameter };
                    else if (t == typeof(float)) args = new object[] { e.floatParameter };
                    else if (t == typeof(AnimationEvent)) args = new object[] { e };
                    else args = new object[] { e.objectReferenceParameter };
                }
                Engine.Call(c, m, args);
            }
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            AnimationClip found = controller == null ? null : controller.animationClips.FirstOrDefault(c => c != null && c.name == stateName);
            if (found == null) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
            clip = found;
            clipTime = normalizedTime * found.length;
        }

        /// <summary>
        /// The weight is only stored in this stub and playback never reads it, unlike Unity, which
        /// blends each layer by its weight.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
        /// <summary>
        /// A name the controller lacks is simply added here, unlike Unity, which logs that the
        /// parameter does not exist.
        /// </summary>
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        /// <summary>
        /// The trigger is stored but never starts a transition or resets, unlike a trigger in
        /// Unity's state machine.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
    }

    public class AudioClip : Object
    {
        public AudioClip() { }
    }

    // Keeps its state and plays nothing.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        /// <summary>
        /// Stays true until Stop or disable, since no clip ever ends in this stub; in Unity it
        /// turns false when a non-looping clip finishes.
        /// </summary>
        public bool isPlaying { get; private set; }

        internal override void EngineEnable() { if (clip != null) isPlaying = true; }
        internal override void EngineDisable() { isPlaying = false; }

        /// <summary>
        /// On an inactive or disabled source this does nothing and logs nothing, unlike Unity,
        /// which warns that a disabled audio source can not play.
        /// </summary>
        public void Play() { if (isActiveAndEnabled) isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collider : Component { }
    public sealed class BoxCollider : Collider { }
    public sealed class SphereCollider : Collider { }
    public sealed class CapsuleCollider : Collider { }

    public class Collision
    {
        public Collision() { }
        public Vector3 impulse { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Mesh() { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Color color = Color.white;
        public Vector2 mainTextureOffset;

        public Material() { }
        public Material(Material source)
        {
            name = source.name; color = source.color; mainTextureOffset = source.mainTextureOffset;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
    }

    // material / materials give this renderer's own copies of the shared materials, as in Unity.
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool instanced;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { shared = new[] { value }; instanced = false; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = (Material[])value.Clone(); instanced = false; }
        }
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { shared = new[] { value }; instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { shared = (Material[])value.Clone(); instanced = true; }
        }

        void Instance()
        {
            if (instanced) return;
            shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            instanced = true;
        }
    }
    public sealed class MeshRenderer : Renderer { }
    public sealed class SkinnedMeshRenderer : Renderer { }

    public sealed class ParticleSystem : Component { }

    public sealed class Camera : Behaviour { }

    public class Sprite : Object
    {
        public Sprite() { }
    }

    public static class JsonUtility
    {
        // Public fields only, as Unity's serializer writes them.
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    ti =>
                    {
                        // Only public fields survive, so a private field marked SerializeField,
                        // which Unity writes, is left out; dictionaries, which Unity's serializer
                        // skips, are written here.
                        if (ti.Kind != JsonTypeInfoKind.Object) return;
                        for (int i = ti.Properties.Count - 1; i >= 0; i--)
                            if (!(ti.Properties[i].AttributeProvider is FieldInfo)) ti.Properties.RemoveAt(i);
                    }
                }
            }
        };
        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions(options) { WriteIndented = true };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;

    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        readonly bool valid;
        internal Scene(bool valid) { this.valid = valid; }
        public bool IsValid() { return valid; }
        public int buildIndex { get { return valid ? 0 : -1; } }
        public string name { get { return valid ? "Main" : null; } }
        public string path { get { return valid ? "Assets/Scenes/Main.unity" : null; } }
    }

    public static class SceneManager
    {
        static readonly Scene main = new Scene(true);

        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount { get { return 1; } }
        public static Scene GetActiveScene() { return main; }
        public static Scene GetSceneAt(int index)
        {
            if (index != 0) throw new ArgumentException("Invalid scene index " + index);
            return main;
        }

        internal static void RaiseLoaded()
        {
            if (sceneLoaded != null) sceneLoaded(main, LoadSceneMode.Single);
            if (activeSceneChanged != null) activeSceneChanged(default(Scene), main);
        }
    }
}
