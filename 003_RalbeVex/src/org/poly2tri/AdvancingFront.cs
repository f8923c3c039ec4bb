/*
 * Keeps the advancing front of the poly2tri sweep as a doubly linked list of EarNode from head to
 * tail. The walks assume values rise toward tail. Lookups start at search_node, the last match,
 * and walk prev or next from there, so a run of nearby queries stays short.
 */
using System;

namespace org.poly2tri
{
    public class AdvancingFront
    {
        public EarNode head;
        public EarNode tail;
        public EarNode search_node;

        public AdvancingFront(EarNode head, EarNode tail)
        {
            search_node = this.head = head;
            this.tail = tail;
        }

        /// <summary>
        /// Returns the node whose value is at most x and whose next node's value is greater. With
        /// values 0, 10, 20 and the search at 10, x = 15 returns 10 and x = 5 returns 0. When no
        /// node fits, it returns null and search_node is unchanged.
        /// </summary>
        public EarNode locateNode(float x)
        {
            EarNode node = search_node;

            if (x < node.value)
            {
                while ((node = node.prev) != null)
                {
                    if (x >= node.value)
                    {
                        search_node = node;
                        return node;
                    }
                }
            }
            else
            {
                while ((node = node.next) != null)
                {
                    if (x < node.value)
                    {
                        search_node = node.prev;
                        return node.prev;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the node holding exactly this point. When its x equals the search node's x, only
        /// the node and its two neighbors are checked, and anything else throws. Otherwise it walks
        /// toward the point and returns null if nothing matches, leaving search_node unchanged.
        /// </summary>
        public EarNode locatePoint(EarPoint point)
        {
            float px = point.x;
            EarNode node = search_node;
            float nx = node.point.x;
            if (px == nx)
            {
                if (!point.equals(node.point))
                {
                    if (point.equals(node.prev.point)) { node = node.prev; }
                    else if (point.equals(node.next.point)) { node = node.next; }
                    else
                    {
                        throw new Exception("Invalid AdvancingFront.locatePoint call!");
                    }
                }
            }
            else if (px < nx)
            {
                while ((node = node.prev) != null) { if (point.equals(node.point)) { break; } }
            }
            else
            {
                while ((node = node.next) != null) { if (point.equals(node.point)) { break; } }
            }

            if (node != null) { search_node = node; }

            return node;
        }
    }
}
