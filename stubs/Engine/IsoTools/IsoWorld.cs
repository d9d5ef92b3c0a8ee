// Stand-in for Unity Iso Tools (IsoTools): the iso world (tile size, iso-to-screen math, touch positions) and iso objects.
using UnityEngine;

namespace IsoTools
{
    /// <summary>
    /// The iso world. An iso point (x, y, z) is drawn at screen (world) position
    /// ((x - y) * tileSize, (x + y) * tileSize * tileRatio + z * tileHeight): one tile is 2 * tileSize wide.
    /// </summary>
    public class IsoWorld : MonoBehaviour
    {
        internal float tileSize = 16f;
        internal float tileRatio = 0.5f;
        internal float tileHeight = 16f;

        static IsoWorld current;

        /// <summary>The scene's iso world; one is made when the scene has none.</summary>
        public static IsoWorld GetWorld()
        {
            if (current == null)
            {
                current = FindObjectOfType<IsoWorld>();
                if (current == null) current = new GameObject("IsoWorld").AddComponent<IsoWorld>();
            }
            return current;
        }

        public Vector2 IsoToScreen(Vector3 iso)
        {
            return new Vector2((iso.x - iso.y) * tileSize, (iso.x + iso.y) * tileSize * tileRatio + iso.z * tileHeight);
        }

        /// <summary>The iso point at z = 0 drawn at the screen (world) position.</summary>
        internal Vector3 ScreenToIso(Vector2 pos)
        {
            float xMinusY = pos.x / tileSize;
            float xPlusY = pos.y / (tileSize * tileRatio);
            return new Vector3((xPlusY + xMinusY) / 2f, (xPlusY - xMinusY) / 2f, 0f);
        }

        /// <summary>The iso point (z = 0) under the first touch, or under the mouse when there is no touch, seen through Camera.main (pixels as world units without a camera).</summary>
        public Vector3 TouchIsoPosition()
        {
            Vector3 screen = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
            Camera camera = Camera.main;
            return ScreenToIso(camera == null ? screen : camera.ScreenToWorldPoint(screen));
        }

        /// <summary>The ray through the iso point along the camera's line of sight, starting in front of everything.</summary>
        public Ray RayFromIsoCameraToIsoPoint(Vector3 isoPoint)
        {
            // Points drawn at the same screen position differ by (a, a, -a * 2 * tileSize * tileRatio / tileHeight).
            Vector3 direction = new Vector3(1f, 1f, -2f * tileSize * tileRatio / tileHeight).normalized;
            return new Ray(isoPoint - direction * 1000f, direction);
        }
    }

    /// <summary>An object placed in iso coordinates; setting its position moves its Transform to the matching screen position.</summary>
    public class IsoObject : MonoBehaviour
    {
        [SerializeField] Vector3 _position;
        [SerializeField] Vector3 _size = Vector3.one;

        public Vector3 position
        {
            get { return _position; }
            set { _position = value; FixTransform(); }
        }

        public float positionX { get { return _position.x; } set { position = new Vector3(value, _position.y, _position.z); } }
        public float positionY { get { return _position.y; } set { position = new Vector3(_position.x, value, _position.z); } }
        public float positionZ { get { return _position.z; } set { position = new Vector3(_position.x, _position.y, value); } }

        public Vector3 size { get { return _size; } set { _size = value; } }
        public float sizeX { get { return _size.x; } }
        public float sizeY { get { return _size.y; } }
        public float sizeZ { get { return _size.z; } }

        public IsoWorld isoWorld { get { return IsoWorld.GetWorld(); } }

        void FixTransform()
        {
            Vector2 screen = isoWorld.IsoToScreen(_position);
            transform.position = new Vector3(screen.x, screen.y, transform.position.z);
        }
    }
}

// Imported by the game (Waypoint.cs), nothing used; a namespace exists for another assembly only if a type is declared in it.
namespace IsoTools.Animation
{
    internal static class NamespaceMarker { }
}
