// Stand-in for Polarith AI Move (namespace Polarith.AI.Move): context steering. An AIMContext samples
// 16 directions in the XY plane and, UpdateFrequency times a second, lets the enabled behaviours on its
// object (and children) fill an interest map and a danger map: AIMSeek (interest, or danger when its
// IsDanger field is set) and AIMEvade (danger) for their GameObjects within the outer radius, AIMFollow
// (interest) toward TargetPosition. A behaviour scores each direction by its best target there
// (alignment, the clipped cosine, times closeness); behaviours add up. Directions whose danger exceeds
// the lowest danger are masked; the decided direction is the remaining direction of greatest interest
// (or, with only danger in sight, the unmasked direction farthest from it); zero when nothing is seen.
using System.Collections.Generic;
using UnityEngine;

namespace Polarith.AI.Move
{
    /// <summary>Radius settings of a radius steering behaviour (a value, copied with its component).</summary>
    public struct RadiusSettings
    {
        public float OuterRadius;
    }

    public abstract class AIMBehaviour : MonoBehaviour
    {
        /// <summary>Adds this behaviour's view from position to the maps (one slot per direction).</summary>
        internal abstract void Write(Vector3 position, Vector3[] directions, float[] interest, float[] danger);

        /// <summary>Adds, per direction, how well it points at target (cosine, clipped at 0) times weight.</summary>
        internal static void Spread(Vector3 toTarget, float weight, Vector3[] directions, float[] map)
        {
            toTarget.z = 0f;
            float length = toTarget.magnitude;
            if (length < 1e-5f || weight <= 0f) return;
            toTarget /= length;
            for (int i = 0; i < directions.Length; i++)
            {
                float dot = directions[i].x * toTarget.x + directions[i].y * toTarget.y;
                if (dot > 0f) map[i] = Mathf.Max(map[i], dot * weight);
            }
        }
    }

    /// <summary>A behaviour that perceives the listed objects within an outer radius; nearer counts more.</summary>
    public abstract class AIMRadiusBehaviour : AIMBehaviour
    {
        public List<GameObject> GameObjects = new List<GameObject>();
        public RadiusSettings RadiusSteeringBehaviour = new RadiusSettings { OuterRadius = 10f };

        internal abstract bool WritesDanger { get; }

        internal override void Write(Vector3 position, Vector3[] directions, float[] interest, float[] danger)
        {
            var map = new float[directions.Length];
            float outer = RadiusSteeringBehaviour.OuterRadius;
            foreach (var target in GameObjects)
            {
                if (target == null || !target.activeInHierarchy || target == gameObject) continue;
                Vector3 to = target.transform.position - position;
                to.z = 0f;
                float distance = to.magnitude;
                if (distance > outer) continue;
                Spread(to, 1f - distance / outer, directions, map);
            }
            var into = WritesDanger ? danger : interest;
            for (int i = 0; i < map.Length; i++) into[i] += map[i];
        }
    }

    public class AIMSeek : AIMRadiusBehaviour
    {
        /// <summary>Scene setting: the objects are dangers to avoid rather than interests to seek.</summary>
        public bool IsDanger;

        internal override bool WritesDanger { get { return IsDanger; } }
    }

    public class AIMEvade : AIMRadiusBehaviour
    {
        internal override bool WritesDanger { get { return true; } }
    }

    public class AIMFollow : AIMBehaviour
    {
        public Vector3 TargetPosition;

        internal override void Write(Vector3 position, Vector3[] directions, float[] interest, float[] danger)
        {
            var map = new float[directions.Length];
            Spread(TargetPosition - position, 1f, directions, map);
            for (int i = 0; i < map.Length; i++) interest[i] += map[i];
        }
    }

    /// <summary>A group of objects the scene keeps for its agents (the game only holds a reference to it).</summary>
    public class AIMEnvironment : MonoBehaviour
    {
    }

    public class AIMContext : MonoBehaviour
    {
        /// <summary>Decisions per second.</summary>
        public float UpdateFrequency = 10f;
        /// <summary>The sampled directions, evenly spaced in the XY plane.</summary>
        static readonly Vector3[] directions = Sampled(16);

        public Vector3 DecidedDirection { get; private set; }

        float nextDecision;
        readonly List<AIMBehaviour> behaviours = new List<AIMBehaviour>();

        void OnEnable()
        {
            nextDecision = 0f;
        }

        void Update()
        {
            if (UpdateFrequency <= 0f || Time.time < nextDecision) return;
            nextDecision = Time.time + 1f / UpdateFrequency;
            Decide();
        }

        static Vector3[] Sampled(int n)
        {
            var sampled = new Vector3[n];
            for (int i = 0; i < n; i++)
                sampled[i] = new Vector3(Mathf.Cos(i * 2f * Mathf.PI / n), Mathf.Sin(i * 2f * Mathf.PI / n), 0f);
            return sampled;
        }

        void Decide()
        {
            int n = directions.Length;
            var interest = new float[n];
            var danger = new float[n];
            Vector3 position = transform.position;
            behaviours.Clear();
            behaviours.AddRange(GetComponentsInChildren<AIMBehaviour>(true));
            foreach (var behaviour in behaviours)
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    behaviour.Write(position, directions, interest, danger);

            float lowest = float.MaxValue, highest = 0f;
            for (int i = 0; i < n; i++)
            {
                lowest = Mathf.Min(lowest, danger[i]);
                highest = Mathf.Max(highest, danger[i]);
            }
            const float tolerance = 1e-4f;
            int best = -1;
            for (int i = 0; i < n; i++)
                if (danger[i] <= lowest + tolerance && interest[i] > 0f && (best < 0 || interest[i] > interest[best]))
                    best = i;
            if (best < 0 && highest > 0f)
            {
                // Only danger in sight: take the safe direction that points farthest from it.
                Vector3 threat = Vector3.zero;
                for (int i = 0; i < n; i++) threat += directions[i] * danger[i];
                float bestDot = float.MaxValue;
                for (int i = 0; i < n; i++)
                {
                    float dot = directions[i].x * threat.x + directions[i].y * threat.y;
                    if (danger[i] <= lowest + tolerance && dot < bestDot)
                    {
                        bestDot = dot;
                        best = i;
                    }
                }
            }
            DecidedDirection = best < 0 ? Vector3.zero : directions[best];
        }
    }
}
