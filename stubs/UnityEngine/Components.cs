// Stand-in for the Unity engine's components that render, animate or play sound (Camera, Animator,
// AudioSource, ParticleSystem, renderers, CanvasGroup) and its display settings (Screen, Display,
// QualitySettings, Shader, RenderTexture). They keep what the scripts set; nothing is drawn,
// animated or heard. Written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;

        /// <summary>Perspective projection with the camera's position, rotation and field of view,
        /// onto a screen of Screen.width by Screen.height pixels; z is the depth in front.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = Screen.height, w = Screen.width;
            float f = h / 2f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            if (Math.Abs(local.z) < 1e-5f) return new Vector3(w / 2f, h / 2f, local.z);
            return new Vector3(w / 2f + local.x * f / local.z, h / 2f + local.y * f / local.z, local.z);
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime;
        public int fullPathHash;
        public bool IsName(string name) { return stateName == name; }
    }

    /// <summary>An event of an animation clip: the clip's state is entered by the trigger of that
    /// name, and after time seconds of it the function is sent to the animated object.</summary>
    public class AnimationEvent
    {
        public string stateName;
        public float time;
        public string functionName;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] public HashSet<string> triggers = new HashSet<string>();
        public string stateName = "";
        public float stateTime;
        /// <summary>The clips' events (host part); nothing else of a clip is played.</summary>
        public List<AnimationEvent> events = new List<AnimationEvent>();
        [NonSerialized] List<AnimationEvent> mPending = new List<AnimationEvent>();
        [NonSerialized] float mClipTime;

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            foreach (AnimationEvent e in events)
            {
                if (e.stateName != name) continue;
                if (mPending.Count == 0) mClipTime = 0f;
                mPending.Add(e);
            }
        }

        void Update()
        {
            if (mPending.Count == 0) return;
            mClipTime += Time.deltaTime * speed;
            foreach (AnimationEvent e in mPending.ToArray())
            {
                if (mClipTime < e.time) continue;
                mPending.Remove(e);
                gameObject.SendMessage(e.functionName);
            }
        }

        public void ResetTrigger(string name) { triggers.Remove(name); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { stateName = stateName, normalizedTime = stateTime, fullPathHash = stateName.GetHashCode() };
        }
        /// <summary>
        /// Always false here; Unity reports true while the layer is in a transition between states.
        /// </summary>
        public bool IsInTransition(int layer) { return false; }
        public void Play(int stateHash, int layer, float normalizedTime) { stateTime = normalizedTime; }
        public void Stop() { mPending.Clear(); }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool ignoreListenerPause;
        [NonSerialized] bool mPlaying;
        public bool isPlaying { get { return mPlaying; } }
        /// <summary>
        /// Play only sets the flag, so isPlaying stays true until Stop; in Unity a non-looping
        /// source stops reporting isPlaying once its clip ends.
        /// </summary>
        public void Play() { mPlaying = true; }
        public void Stop() { mPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        /// <summary>
        /// Always false here, while Unity's IsAlive is true as long as the system is emitting or
        /// has live particles.
        /// </summary>
        public bool IsAlive() { return false; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[] { new Material("Default-Material") };
        public Material material { get { return materials[0]; } set { materials[0] = value; } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class Canvas : Behaviour { }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; private set; }
        public static Resolution[] resolutions = new Resolution[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        internal static void Reset() { width = 1920; height = 1080; fullScreen = true; }
    }

    public class Display
    {
        public static Display[] displays = new Display[] { new Display() };
    }

    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public static class QualitySettings
    {
        public static int level { get; private set; }
        public static int pixelLightCount;
        public static int masterTextureLimit;
        public static AnisotropicFiltering anisotropicFiltering;
        public static int vSyncCount;
        /// <summary>
        /// Only the index is stored here; in Unity this also applies that level's settings, such as
        /// pixelLightCount and vSyncCount.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
        internal static void Reset() { level = 0; pixelLightCount = 0; masterTextureLimit = 0; vSyncCount = 0; anisotropicFiltering = AnisotropicFiltering.Disable; }
    }

    public static class Shader
    {
        public static int globalMaximumLOD = int.MaxValue;
    }

    public enum RenderTextureFormat { ARGB32, Default }

    public class RenderTexture : Object
    {
        public int width, height, depth;
        public RenderTextureFormat format;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }
        public void Release() { }
    }
}
