// Stand-in for the Unity engine (UnityEngine): the rendering components Renderer, MeshRenderer,
// MeshFilter, MeshCollider, Camera, Light and Animator, as plain holders of the values set.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material instance;
        public bool enabled { get; set; } = true;

        // This renderer's own material (made on first use, as Unity instantiates one).
        public Material material { get => instance ??= new Material(); set => instance = value; }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class MeshCollider : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main => Lifecycle.AllGameObjects()
            .Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is not null && c.enabled);

        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60;
        public RenderTexture targetTexture { get; set; }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public sealed class Light : Behaviour
    {
        public int cullingMask { get; set; } = -1;
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1;
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }

    // No animation runs: parameters set are ignored; the state last played is kept.
    public sealed class Animator : Behaviour
    {
        string state;

        // A stable hash of the name (FNV-1a).
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        public void SetBool(int id, bool value) { }
        public void SetFloat(int id, float value) { }
        public void SetInteger(int id, int value) { }
        public void SetTrigger(int id) { }
        public void Play(string stateName) { state = stateName; }
    }
}
