// Stand-in for the JelloPhysics soft-body library: one point mass of a body.
using Microsoft.Xna.Framework;

namespace JelloPhysics
{
    public class PointMass
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Force;
        public float Mass;

        public PointMass(float mass, Vector2 position)
        {
            Mass = mass;
            Position = position;
        }

        // Semi-implicit Euler. An infinite mass never moves.
        internal void integrate(float elapsed)
        {
            if (float.IsPositiveInfinity(Mass))
            {
                return;
            }
            Velocity += Force * (elapsed / Mass);
            Position += Velocity * elapsed;
        }
    }
}
