// Stand-in for the game engine's rendering, animation, audio, camera, Cinemachine and XR
// components, written for this project from the scripts' calls: plain state that the scripts set
// and read. Nothing is drawn, animated or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>The triggers set so far, in order.</summary>
        public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }

    public class Animation : Behaviour { }
    public class AnimationEvent { }

    public class Light : Behaviour { }

    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1 }

    public class Material : Object
    {
        readonly HashSet<string> keywords = new HashSet<string>();
        public Texture mainTexture;
        public MaterialGlobalIlluminationFlags globalIlluminationFlags;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public class Mesh : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public Material[] materials = new Material[0];
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Mesh sharedMesh;
        public bool updateWhenOffscreen;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class LineRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true here until Pause; in Unity it also turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true is returned here; Unity returns false for a name that is not
        /// an exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Rendering { internal class Pipeline { } }

namespace Cinemachine
{
    public class CinemachineBrain : UnityEngine.Behaviour { }
}

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRRayInteractor : Behaviour { }
    public class XRInteractorLineVisual : Behaviour { }
    public static class InputHelpers
    {
        public enum Button { None }
    }
}

namespace Unity.XR.CoreUtils
{
    public class XROrigin : UnityEngine.Behaviour
    {
        public UnityEngine.GameObject CameraFloorOffsetObject;
    }
}
