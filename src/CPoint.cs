/*
 * Holds one screen point, narrowing double inputs to float once at construction and exposing them
 * read-only.
 */
namespace WinFormDemo
{
    public class CPoint
    {
        private float xPos = 0;
        private float yPos = 0;

        public float X { get { return xPos; } }
        public float Y { get { return yPos; } }

        public CPoint(double x, double y)
        {
            xPos = (float)x;
            yPos = (float)y;
        }
    }
}
