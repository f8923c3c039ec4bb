/*
 * Holds the left, bottom and right front nodes, the width and the side flag of one basin on the
 * advancing front. clear resets every field so the instance can be reused.
 */
namespace org.poly2tri
{
    public class Basin
    {
        public EarNode left_node;
        public EarNode bottom_node;
        public EarNode right_node;
        public float width;
        public bool left_highest;

        public void clear()
        {
            left_node = null;
            bottom_node = null;
            right_node = null;
            width = 0;
            left_highest = false;
        }
    }
}
