namespace org.poly2tri
{
    /// <summary>
    /// A point of the advancing front.
    /// </summary>
    public class EarPoint
    {
        public float x;
        public float y;

        public EarPoint(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public bool equals(EarPoint other)
        {
            return other != null && x == other.x && y == other.y;
        }
    }
}
