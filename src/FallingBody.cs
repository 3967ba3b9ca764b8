/*
 * A pressurised soft body that falls: construction passes straight to PressureBody, and gravity is
 * added to every point mass.
 */
using JelloPhysics;
using Microsoft.Xna.Framework;

namespace WinFormDemo
{
    class FallingBody : PressureBody
    {
        public FallingBody(World w, ClosedShape s, float massPerPoint, float gasPressure, float shapeSpringK, float shapeSpringDamp, float edgeSpringK, float edgeSpringDamp, Vector2 pos, float angle, Vector2 scale)
            : base(w, s, massPerPoint, gasPressure, shapeSpringK, shapeSpringDamp, edgeSpringK, edgeSpringDamp, pos, angle, scale, false)
        {
        }

        public override void accumulateExternalForces()
        {
            base.accumulateExternalForces();

            for (int i = 0; i < mPointMasses.Count; i++)
            {
                PointMass p = mPointMasses[i];

                // Gravity
                p.Force += new Vector2(0.0f, -9.8f) * p.Mass;
            }
        }
    }
}
