// Stand-in for the Unity engine's maths and physics: no gravity and no collision detection, the
// host reports collisions. Not the engine.
using System;
using System.Globalization;

namespace UnityEngine {

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    // A rotation kept as its Euler angles.
    public struct Quaternion {
        public Vector3 eulerAngles;
    }

    public static class Mathf {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random {
        static System.Random source = new System.Random();

        public static void InitState(int seed) {
            source = new System.Random(seed);
        }

        // The upper bound is excluded; min comes back when both are equal.
        public static int Range(int min, int max) => max <= min ? min : source.Next(min, max);

        public static Vector3 insideUnitSphere {
            get {
                Vector3 point;
                do
                    point = new Vector3(Unit(), Unit(), Unit());
                while (point.magnitude > 1);
                return point;
            }
        }

        static float Unit() => (float)source.NextDouble() * 2 - 1;
    }

    public enum ForceMode { Force }

    public class Collider : Component {
    }

    public class Collision {
        public GameObject gameObject;
        public Collider collider;
    }

    public class Rigidbody : Component {
        public float mass = 1;
        public Vector3 velocity;
        Vector3 force;

        public void AddForce(Vector3 force) {
            this.force += force;
        }

        public void MovePosition(Vector3 position) {
            transform.position = position;
        }

        // Pushes away from the point, fading to nothing at the radius; the modifier lowers the
        // point, so the push also lifts.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) {
            float distance = (transform.position - explosionPosition).magnitude;
            if (distance >= explosionRadius)
                return;
            Vector3 away = transform.position - (explosionPosition - new Vector3(0, upwardsModifier, 0));
            AddForce(away * (explosionForce * (1 - distance / explosionRadius) / away.magnitude));
        }

        // One physics step: the forces change the velocity, the velocity moves the body.
        internal void Step(float seconds) {
            velocity += force * (seconds / mass);
            force = new Vector3();
            transform.position += velocity * seconds;
        }
    }
}
