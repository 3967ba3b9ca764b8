// Stand-in for the JelloPhysics soft-body library: a soft body held by springs and gas pressure.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JelloPhysics
{
    public class PressureBody : Body
    {
        private class Spring
        {
            public int A;
            public int B;
            public float Length;
            public float K;
            public float Damping;
        }

        private List<Spring> mSprings = new List<Spring>();
        private float mGasPressure;
        private float mShapeSpringK;
        private float mShapeSpringDamp;

        public PressureBody(World w, ClosedShape s, float massPerPoint, float gasPressure, float shapeSpringK, float shapeSpringDamp, float edgeSpringK, float edgeSpringDamp, Vector2 pos, float angle, Vector2 scale, bool kinematic)
            : base(w, s, massPerPoint, pos, angle, scale, kinematic)
        {
            mGasPressure = gasPressure;
            mShapeSpringK = shapeSpringK;
            mShapeSpringDamp = shapeSpringDamp;
            for (int i = 0; i < mPointMasses.Count; i++)
            {
                addInternalSpring(i, (i + 1) % mPointMasses.Count, edgeSpringK, edgeSpringDamp);
            }
        }

        // Ties points a and b at their current distance.
        public void addInternalSpring(int a, int b, float springK, float damping)
        {
            float length = (mPointMasses[b].Position - mPointMasses[a].Position).Length();
            mSprings.Add(new Spring { A = a, B = b, Length = length, K = springK, Damping = damping });
        }

        internal override void accumulateInternalForces()
        {
            foreach (Spring s in mSprings)
            {
                PointMass a = mPointMasses[s.A];
                PointMass b = mPointMasses[s.B];
                Vector2 d = b.Position - a.Position;
                float length = d.Length();
                if (length == 0f)
                {
                    continue;
                }
                Vector2 dir = d * (1f / length);
                Vector2 force = dir * ((length - s.Length) * s.K + Vector2.Dot(b.Velocity - a.Velocity, dir) * s.Damping);
                a.Force += force;
                b.Force -= force;
            }

            // Shape matching: the original shape placed at the current centre, turned by the rotation
            // that fits the points best, moving with the body's mean and angular velocity.
            int n = mPointMasses.Count;
            Vector2 centre = new Vector2();
            Vector2 velocity = new Vector2();
            foreach (PointMass p in mPointMasses)
            {
                centre += p.Position * (1f / n);
                velocity += p.Velocity * (1f / n);
            }
            float dot = 0, cross = 0, spin = 0, inertia = 0, area = 0;
            for (int i = 0; i < n; i++)
            {
                Vector2 r = mPointMasses[i].Position - centre;
                Vector2 v = mPointMasses[i].Velocity - velocity;
                Vector2 next = mPointMasses[(i + 1) % n].Position - centre;
                dot += Vector2.Dot(mShape[i], r);
                cross += mShape[i].X * r.Y - mShape[i].Y * r.X;
                spin += r.X * v.Y - r.Y * v.X;
                inertia += Vector2.Dot(r, r);
                area += (r.X * next.Y - next.X * r.Y) / 2;
            }
            float angle = (float)Math.Atan2(cross, dot);
            float omega = spin / inertia;
            for (int i = 0; i < n; i++)
            {
                PointMass p = mPointMasses[i];
                Vector2 r = rotate(mShape[i], angle);
                Vector2 targetVelocity = velocity + new Vector2(-r.Y, r.X) * omega;
                p.Force += (centre + r - p.Position) * mShapeSpringK + (targetVelocity - p.Velocity) * mShapeSpringDamp;

                // Gas pressure: each edge is pushed outward by its length times the pressure over the
                // enclosed area, half on each end. The signed area makes this hold for either winding.
                PointMass q = mPointMasses[(i + 1) % n];
                Vector2 edge = q.Position - p.Position;
                Vector2 push = new Vector2(edge.Y, -edge.X) * (mGasPressure / area / 2);
                p.Force += push;
                q.Force += push;
            }
        }
    }
}
