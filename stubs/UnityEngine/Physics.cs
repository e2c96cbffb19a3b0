// Stand-in for the game engine's API (not the engine): 3D box colliders and a ray along +z, for the editor's grid click.
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>
        /// Unlike Unity, which casts along the ray's direction against every collider shape, this
        /// only tests unrotated box colliders along +z.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
            {
                Vector3 scale = c.transform.lossyScale;
                Vector3 center = c.transform.position + c.center;
                Vector3 extents = new Vector3(c.size.x * Mathf.Abs(scale.x), c.size.y * Mathf.Abs(scale.y), c.size.z * Mathf.Abs(scale.z)) / 2;
                if (Mathf.Abs(ray.origin.x - center.x) > extents.x || Mathf.Abs(ray.origin.y - center.y) > extents.y)
                    continue;
                if (center.z + extents.z < ray.origin.z)
                    continue;
                float distance = Mathf.Max(0, center.z - extents.z - ray.origin.z);
                if (distance < best)
                {
                    best = distance;
                    hitInfo.collider = c;
                }
            }
            return hitInfo.collider;
        }
    }
}
