// Stand-in for the Unity engine, written for this project: a plain physics for karts on a flat
// terrain. Wheels touch the ground, push, brake and steer the body; gravity pulls a body with no wheel
// on the ground. There is no suspension, no tyre model and no collision between bodies: the host
// reports a collision with SendMessage("OnCollisionEnter", ...).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
    }

    public sealed class TerrainCollider : Collider
    {
    }

    public struct WheelHit
    {
        public Collider collider;
        public Vector3 point;
        public float force, forwardSlip, sidewaysSlip;
    }

    public sealed class WheelCollider : Collider
    {
        public float radius = 0.5f, suspensionDistance = 0.3f;
        public float motorTorque, brakeTorque, steerAngle, forceAppPointDistance;

        public float rpm { get; internal set; }

        // Touches when the active terrain lies within radius + suspensionDistance below the wheel.
        internal bool Touches(out Terrain terrain)
        {
            terrain = Terrain.activeTerrain;
            float height = transform.position.y - (terrain ? terrain.transform.position.y : 0f);
            return terrain && terrain.Covers(transform.position) && height >= 0f && height <= radius + suspensionDistance;
        }

        public bool GetGroundHit(out WheelHit hit)
        {
            hit = default;
            if (!Touches(out Terrain terrain)) { return false; }

            Rigidbody body = attachedRigidbody;
            int touching = body.GetComponentsInChildren<WheelCollider>().Count(wheel => wheel.Touches(out _));
            hit.collider = terrain.GetComponent<Collider>();
            hit.point = new Vector3(transform.position.x, terrain.transform.position.y, transform.position.z);
            hit.force = body.mass * -Physics.gravity.y / touching;
            hit.sidewaysSlip = Vector3.Dot(body.velocity, body.transform.right);
            return true;
        }

        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.AngleAxis(steerAngle, Vector3.up);
        }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public bool freezeRotation;

        public void AddForceAtPosition(Vector3 force, Vector3 position) => velocity += force * (Time.fixedDeltaTime / mass);

        internal void Step(float dt)
        {
            WheelCollider[] wheels = GetComponentsInChildren<WheelCollider>();
            WheelCollider[] grounded = wheels.Where(wheel => wheel.Touches(out _)).ToArray();

            if (grounded.Length == 0)
            {
                velocity += Physics.gravity * dt;
            }
            else
            {
                // Rests on the ground; motor torque pushes along the body's forward, brake torque slows it to a stop.
                velocity.y = 0f;
                Vector3 forward = transform.forward;
                float push = 0f, brake = 0f, steer = 0f;
                foreach (WheelCollider wheel in grounded)
                {
                    push += wheel.motorTorque / wheel.radius;
                    brake += wheel.brakeTorque / wheel.radius;
                    if (Math.Abs(wheel.steerAngle) > Math.Abs(steer)) { steer = wheel.steerAngle; }
                }
                velocity += forward * (push / mass * dt);
                float speed = velocity.magnitude, stop = brake / mass * dt;
                velocity = speed > stop ? velocity * (1f - stop / speed) : Vector3.zero;

                // Turns as a car does: yaw rate = forward speed * tan(steer) / wheelbase.
                float[] along = wheels.Select(wheel => transform.InverseTransformPoint(wheel.transform.position).z).ToArray();
                float ahead = Vector3.Dot(velocity, forward);
                float yaw = ahead * MathF.Tan(steer * Mathf.Deg2Rad) / (along.Max() - along.Min()) * Mathf.Rad2Deg * dt;
                Quaternion turn = Quaternion.AngleAxis(yaw, Vector3.up);
                transform.rotation = turn * transform.rotation;
                velocity = turn * velocity;

                foreach (WheelCollider wheel in grounded) { wheel.rpm = ahead / (2f * MathF.PI * wheel.radius) * 60f; }
            }
            velocity *= 1f - drag * dt;
            transform.position += velocity * dt;
        }
    }

    public struct RaycastHit
    {
        public Vector3 normal;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // Hits the active terrain where the segment crosses its height from above, over its area. As
        // Unity's, a segment that starts under the terrain starts inside its collider and misses it.
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            hitInfo = default;
            Terrain terrain = Terrain.activeTerrain;
            if (!terrain || start.y <= end.y) { return false; }

            float along = (start.y - terrain.transform.position.y) / (start.y - end.y);
            Vector3 point = start + (end - start) * along;
            if (along < 0f || along > 1f || !terrain.Covers(point)) { return false; }

            hitInfo = new RaycastHit { normal = Vector3.up };
            return true;
        }
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts = new ContactPoint[0];
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Collider otherCollider;
    }

    // Flat at its transform's height over terrainData.size, with its collider beside it on the same object.
    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData;

        public static Terrain activeTerrain => Object.FindObjectOfType(typeof(Terrain)) as Terrain;

        internal bool Covers(Vector3 point)
        {
            Vector3 corner = transform.position;
            return point.x >= corner.x && point.x <= corner.x + terrainData.size.x
                && point.z >= corner.z && point.z <= corner.z + terrainData.size.z;
        }
    }

    public sealed class TerrainData : Object
    {
        float[,,] alphamaps;

        public Vector3 size;

        public int alphamapWidth => alphamaps.GetLength(1);

        public int alphamapHeight => alphamaps.GetLength(0);

        // Indexed [y, x, layer], as Unity's.
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            float[,,] block = new float[height, width, alphamaps.GetLength(2)];
            for (int i = 0; i < height; i++)
                for (int j = 0; j < width; j++)
                    for (int layer = 0; layer < block.GetLength(2); layer++)
                        block[i, j, layer] = alphamaps[y + i, x + j, layer];
            return block;
        }

        // The first call sizes the map to hold the block.
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            alphamaps ??= new float[y + map.GetLength(0), x + map.GetLength(1), map.GetLength(2)];
            for (int i = 0; i < map.GetLength(0); i++)
                for (int j = 0; j < map.GetLength(1); j++)
                    for (int layer = 0; layer < map.GetLength(2); layer++)
                        alphamaps[y + i, x + j, layer] = map[i, j, layer];
        }
    }
}
