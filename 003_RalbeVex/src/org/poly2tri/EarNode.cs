namespace org.poly2tri
{
    /// <summary>
    /// A node of the advancing front: its point, its value (the point's x, by which the front is
    /// ordered) and its neighbours.
    /// </summary>
    public class EarNode
    {
        public EarNode next;
        public EarNode prev;
        public EarPoint point;
        public float value;

        public EarNode(EarPoint point)
        {
            this.point = point;
            value = point.x;
        }
    }
}
