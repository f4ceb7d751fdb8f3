// Stand-in for UnityEngine's built-in components and assets (audio, animator, camera, renderers, colliders, meshes):
// they hold their values; nothing is drawn, played or simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        /// <summary>
        /// Always the zero default here; in Unity the bounds come from the sprite's rect and pivot.
        /// </summary>
        public Bounds bounds { get; }
    }

    public class Texture : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;

        public AudioClip clip { get; set; }

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    // Nothing is animated, so its parameters go nowhere.
    public sealed class Animator : Behaviour
    {
        public void SetBool(string name, bool value)
        {
        }

        public void SetInteger(string name, int value)
        {
        }

        public void SetTrigger(string name)
        {
        }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// orthographicSize and aspect are fixed here at 5 and 16:9. In Unity both can be set, and
        /// aspect follows the screen.
        /// </summary>
        public float orthographicSize { get; } = 5f;

        // The screen's width over its height: a landscape screen.
        public float aspect { get; } = 16f / 9f;

        // The first enabled camera of an active object.
        public static Camera main
        {
            get
            {
                // Unity's Camera.main only returns an enabled camera tagged MainCamera; no tag is
                // checked here.
                foreach (var lObject in Engine.sObjects)
                {
                    var lCamera = lObject.GetComponent<Camera>();
                    if (lCamera != null && lCamera.enabled && lObject.activeInHierarchy)
                        return lCamera;
                }
                return null;
            }
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        readonly List<int[]> mTriangles = new List<int[]>();

        public Vector3[] vertices { get; set; }

        public Vector2[] uv { get; set; }

        public int subMeshCount
        {
            get { return mTriangles.Count; }
            set
            {
                while (mTriangles.Count < value)
                    mTriangles.Add(new int[0]);
                mTriangles.RemoveRange(value, mTriangles.Count - value);
            }
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            mTriangles[submesh] = triangles;
        }

        // Nothing is drawn, so there is nothing to reorder for drawing.
        public void Optimize()
        {
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 offset { get; }

        public Vector2 size { get; } = Vector2.one;
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;
    }
}
