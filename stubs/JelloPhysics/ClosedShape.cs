// Stand-in for the JelloPhysics soft-body library: the outline a body is built from.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace JelloPhysics
{
    public class ClosedShape
    {
        public List<Vector2> Vertices = new List<Vector2>();

        public void begin()
        {
            Vertices.Clear();
        }

        public void addVertex(Vector2 vertex)
        {
            Vertices.Add(vertex);
        }

        // Centres the vertices on their centroid, so a body's position is its centre.
        public void finish()
        {
            Vector2 centre = new Vector2();
            foreach (Vector2 v in Vertices)
            {
                centre += v * (1f / Vertices.Count);
            }
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vertices[i] -= centre;
            }
        }
    }
}
