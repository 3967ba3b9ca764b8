// Stand-in for the JelloPhysics soft-body library: the world that steps its bodies together.
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JelloPhysics
{
    public class World : IEnumerable
    {
        private List<Body> mBodies = new List<Body>();

        internal void addBody(Body b)
        {
            mBodies.Add(b);
        }

        public void removeBody(Body b)
        {
            mBodies.Remove(b);
        }

        public void update(float elapsed)
        {
            foreach (Body b in mBodies)
            {
                foreach (PointMass p in b)
                {
                    p.Force = new Vector2();
                }
                b.accumulateExternalForces();
                b.accumulateInternalForces();
            }
            foreach (Body b in mBodies)
            {
                b.integrate(elapsed);
            }
            foreach (Body a in mBodies)
            {
                foreach (Body b in mBodies)
                {
                    if (a != b)
                    {
                        a.collide(b);
                    }
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return mBodies.GetEnumerator();
        }
    }
}
