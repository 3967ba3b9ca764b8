/*
 * Carries a drawn shape: its pixel points, fill and stroke brushes, and stroke width; points and
 * brushes start null.
 */
using System.Collections.Generic;

namespace WinFormDemo
{
    public sealed class Polygon
    {
        public List<CPoint> Points
        {
            get { return this.PointsList; }
            set { this.PointsList = value; }
        }
        public System.Drawing.Brush Fill = null;
        public System.Drawing.Brush Stroke = null;
        public float StrokeThickness = 4.0f;

        private List<CPoint> PointsList = null;
    }
}
