// Stand-in for Unity's 2D physics components: shapes and body type as state; bounds from the transform. Nothing is simulated.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        // World axis-aligned box around the shape.
        public Bounds bounds => WorldBounds();

        internal virtual Bounds WorldBounds() => BoundsOf(new Vector2[0]);

        internal Bounds BoundsOf(Vector2[] localPoints)
        {
            Vector3 min = transform.TransformPoint(offset), max = min;
            for (int i = 0; i < localPoints.Length; i++)
            {
                var w = transform.TransformPoint(localPoints[i] + offset);
                min = i == 0 ? w : Vector3.Min(min, w);
                max = i == 0 ? w : Vector3.Max(max, w);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Bounds WorldBounds()
        {
            var e = size * 0.5f;
            return BoundsOf(new[] { -e, e, new Vector2(-e.x, e.y), new Vector2(e.x, -e.y) });
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        // The circle scaled by the larger of the X/Y scales, as Unity does.
        internal override Bounds WorldBounds()
        {
            var s = transform.lossyScale;
            float d = 2f * radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return new Bounds(transform.TransformPoint(offset), new Vector3(d, d, 0f));
        }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        private Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points
        {
            get => (Vector2[])m_Points.Clone();
            set => m_Points = (Vector2[])(value ?? new Vector2[0]).Clone();
        }

        public int pointCount => m_Points.Length;

        internal override Bounds WorldBounds() => BoundsOf(m_Points);
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2,
    }

    public sealed class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
    }
}
