// Stand-in for the JelloPhysics soft-body library: a body of point masses around a closed outline.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JelloPhysics
{
    public class Body : IEnumerable<PointMass>
    {
        // Share of the sliding velocity that a contact takes away each step.
        private const float Friction = 0.2f;

        protected List<PointMass> mPointMasses = new List<PointMass>();
        // The shape's vertices scaled, before rotation and placement: one per point mass.
        protected List<Vector2> mShape = new List<Vector2>();
        private Vector2 mMin;
        private Vector2 mMax;

        public object ObjectTag;

        // One point per shape vertex, in the shape's order: scaled, rotated by angle radians and
        // moved to position. A massPerPoint of float.PositiveInfinity makes a body that never moves.
        public Body(World w, ClosedShape shape, float massPerPoint, Vector2 position, float angle, Vector2 scale, bool kinematic)
        {
            foreach (Vector2 v in shape.Vertices)
            {
                mShape.Add(new Vector2(v.X * scale.X, v.Y * scale.Y));
                mPointMasses.Add(new PointMass(massPerPoint, position + rotate(mShape[mShape.Count - 1], angle)));
            }
            w.addBody(this);
        }

        protected static Vector2 rotate(Vector2 v, float angle)
        {
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            return new Vector2(v.X * cos - v.Y * sin, v.X * sin + v.Y * cos);
        }

        public virtual void accumulateExternalForces()
        {
        }

        internal virtual void accumulateInternalForces()
        {
        }

        internal void integrate(float elapsed)
        {
            mMin = new Vector2(float.MaxValue);
            mMax = new Vector2(float.MinValue);
            foreach (PointMass p in mPointMasses)
            {
                p.integrate(elapsed);
                mMin = new Vector2(Math.Min(mMin.X, p.Position.X), Math.Min(mMin.Y, p.Position.Y));
                mMax = new Vector2(Math.Max(mMax.X, p.Position.X), Math.Max(mMax.Y, p.Position.Y));
            }
        }

        // Moves each point of this body that lies inside other's outline out to other's nearest edge,
        // and takes away its velocity into that edge and a little of its sliding. Both are shared by
        // mass between the point and the edge; an infinite mass never moves.
        internal void collide(Body other)
        {
            if (mMin.X > other.mMax.X || mMax.X < other.mMin.X || mMin.Y > other.mMax.Y || mMax.Y < other.mMin.Y)
            {
                return;
            }
            List<PointMass> edges = other.mPointMasses;
            foreach (PointMass p in mPointMasses)
            {
                if (!other.contains(p.Position))
                {
                    continue;
                }
                int edge = 0;
                float edgeT = 0;
                Vector2 move = new Vector2();
                float depth = float.MaxValue;
                for (int i = 0; i < edges.Count; i++)
                {
                    Vector2 a = edges[i].Position;
                    Vector2 ab = edges[(i + 1) % edges.Count].Position - a;
                    float t = Math.Max(0f, Math.Min(1f, Vector2.Dot(p.Position - a, ab) / Vector2.Dot(ab, ab)));
                    Vector2 d = a + ab * t - p.Position;
                    float distance = d.Length();
                    if (distance < depth)
                    {
                        edge = i;
                        edgeT = t;
                        move = d;
                        depth = distance;
                    }
                }
                if (depth == 0f)
                {
                    continue;
                }
                PointMass e1 = edges[edge];
                PointMass e2 = edges[(edge + 1) % edges.Count];
                float edgeMass = (e1.Mass + e2.Mass) / 2;
                float pointShare = float.IsPositiveInfinity(p.Mass) ? 0f : float.IsPositiveInfinity(edgeMass) ? 1f : edgeMass / (p.Mass + edgeMass);
                float edgeShare = float.IsPositiveInfinity(edgeMass) ? 0f : 1f - pointShare;

                Vector2 normal = move * (1f / depth);
                Vector2 relative = p.Velocity - (e1.Velocity * (1 - edgeT) + e2.Velocity * edgeT);
                float into = Vector2.Dot(relative, normal);
                Vector2 change = new Vector2();
                if (into < 0)
                {
                    change = normal * -into - (relative - normal * into) * Friction;
                }
                p.Position += move * pointShare;
                p.Velocity += change * pointShare;
                e1.Position -= move * (edgeShare * (1 - edgeT));
                e1.Velocity -= change * (edgeShare * (1 - edgeT));
                e2.Position -= move * (edgeShare * edgeT);
                e2.Velocity -= change * (edgeShare * edgeT);
            }
        }

        // Even-odd rule on the outline.
        private bool contains(Vector2 pt)
        {
            bool inside = false;
            for (int i = 0, j = mPointMasses.Count - 1; i < mPointMasses.Count; j = i++)
            {
                Vector2 a = mPointMasses[i].Position;
                Vector2 b = mPointMasses[j].Position;
                if ((a.Y > pt.Y) != (b.Y > pt.Y) && pt.X < a.X + (pt.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y))
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        public IEnumerator<PointMass> GetEnumerator()
        {
            return mPointMasses.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
