// Stand-in for the rest of UnityEngine that the scripts use: Debug, Cursor, Application, LayerMask,
// the inspector attributes, Sprite, SpriteRenderer, LineRenderer and an orthographic Camera.
// Nothing is drawn: renderers only hold their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        /// <summary>
        /// The game runs as a built player here, never in the editor.
        /// </summary>
        public static bool isEditor => false;
    }

    /// <summary>
    /// Unity's built-in layers, then each new name on the next free user layer from 8.
    /// </summary>
    [Serializable]
    public struct LayerMask
    {
        private static readonly List<string> layers = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        [SerializeField] private int mask;

        public int value
        {
            get => mask;
            set => mask = value;
        }

        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName))
            {
                layers.Add(layerName);
            }
            return layers.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));

        public static implicit operator int(LayerMask mask) => mask.mask;
        public static implicit operator LayerMask(int value) => new LayerMask { mask = value };
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public sealed class SpaceAttribute : Attribute
    {
    }

    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    /// <summary>
    /// A blank placeholder: no art is loaded.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) => positions[index];
    }

    /// <summary>
    /// Orthographic, looking down the z axis.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;

        /// <summary>
        /// The first active camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera"));

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x / (2 * orthographicSize * aspect) + 0.5f, offset.y / (2 * orthographicSize) + 0.5f, offset.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return transform.position + new Vector3((position.x - 0.5f) * 2 * orthographicSize * aspect,
                (position.y - 0.5f) * 2 * orthographicSize, position.z);
        }
    }
}
