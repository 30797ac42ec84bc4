// Stand-in for the Unity engine: bodies that fall and move by their velocity (they do not collide),
// and spheres as the one collider shape for Physics' queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse,
        VelocityChange
    }

    /// <summary>
    /// Engine.Step moves every active body that is not kinematic: gravity first, then velocity.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;

        public void AddForce(Vector3 force, ForceMode mode) =>
            velocity = velocity + (mode == ForceMode.Impulse ? force * (1 / mass) : force);

        /// <summary>
        /// Nothing beyond explosionRadius; else a push away from the point (taken upwardsModifier
        /// lower) that falls off linearly to zero at explosionRadius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius,
            float upwardsModifier, ForceMode mode)
        {
            float distance = Vector3.Distance(transform.position, explosionPosition);
            if (distance > explosionRadius)
            {
                return;
            }
            Vector3 away = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
            AddForce(away.normalized * (explosionForce * (1 - distance / explosionRadius)), mode);
        }
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// Centred on its transform.
    /// </summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest hit on an active collider on the mask within maxDistance.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            direction = direction.normalized;
            hitInfo = new RaycastHit();
            float nearest = float.PositiveInfinity;
            foreach (var sphere in OnMask(layerMask))
            {
                Vector3 toCentre = sphere.transform.position - origin;
                float along = Vector3.Dot(toCentre, direction);
                float squaredHalfChord = sphere.radius * sphere.radius - (Vector3.Dot(toCentre, toCentre) - along * along);
                float distance = along - (float)Math.Sqrt(squaredHalfChord);
                if (squaredHalfChord >= 0 && distance >= 0 && distance <= maxDistance && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.point = origin + direction * distance;
                }
            }
            return nearest <= maxDistance;
        }

        /// <summary>
        /// The active colliders on the mask that the sphere touches.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            OnMask(layerMask).Where(c => Vector3.Distance(c.transform.position, position) <= radius + c.radius).ToArray<Collider>();

        private static IEnumerable<SphereCollider> OnMask(int layerMask) =>
            Object.FindObjectsOfType<SphereCollider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);
    }
}
