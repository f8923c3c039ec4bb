/*
 * Tests how org.poly2tri's AdvancingFront finds a node by x. Front builds a doubly linked chain of
 * EarNode on the x-axis, in the given order, and passes its first and last node as head and tail.
 * locateNode returns the node at or left of the given x and leaves search_node on it, so the next
 * search walks from there; outside the front it gives null. locatePoint returns the node holding
 * an equal point, or null.
 */
using org.poly2tri;
using Xunit;

namespace RalbeVex.Tests
{
    public class AdvancingFrontTests
    {
        private static AdvancingFront Front(params float[] xs)
        {
            EarNode head = null, prev = null;
            foreach (float x in xs)
            {
                var node = new EarNode(new EarPoint(x, 0));
                node.prev = prev;
                // The first node has no prev and becomes head; every later one is linked after the
                // one before.
                if (prev != null) prev.next = node; else head = node;
                prev = node;
            }
            return new AdvancingFront(head, prev);
        }

        [Fact]
        public void LocateNodeWalksRightAndLeftFromTheCursor()
        {
            AdvancingFront front = Front(0, 10, 20, 30);

            // 25 lies between 20 and 30, so the node at 20 is found and becomes the cursor; 12
            // then walks left from it to 10.
            Assert.Equal(20f, front.locateNode(25).value);
            Assert.Equal(20f, front.search_node.value);
            Assert.Equal(10f, front.locateNode(12).value);
            Assert.Equal(10f, front.search_node.value);
        }

        [Fact]
        public void LocateNodeIsNullBeyondEitherEnd()
        {
            AdvancingFront front = Front(0, 10, 20);

            Assert.Null(front.locateNode(35));
            // The cursor is put on the tail so that the search for -5 walks left through the whole
            // front before giving null.
            front.search_node = front.tail;
            Assert.Null(front.locateNode(-5));
        }

        [Fact]
        public void LocatePointFindsTheEqualPointAndMovesTheCursor()
        {
            AdvancingFront front = Front(0, 10, 20);

            Assert.Same(front.tail, front.locatePoint(new EarPoint(20, 0)));
            Assert.Same(front.tail, front.search_node);
            // (10, 5) matches no node: the node at x 10 holds (10, 0).
            Assert.Null(front.locatePoint(new EarPoint(10, 5)));
        }
    }
}
