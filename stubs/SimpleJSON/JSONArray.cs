// Replacement for the SimpleJSON library used by the game: the JSON array node.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>A JSON array; foreach over it gives its elements in order.</summary>
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        /// <summary>
        /// The element at a position. A position past the end gives a node equal to null;
        /// assigning into that node appends it. Setting past the end appends.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex >= 0 && aIndex < items.Count)
                {
                    return items[aIndex];
                }
                return new JSONMissing(this, null);
            }
            set
            {
                if (aIndex >= 0 && aIndex < items.Count)
                {
                    items[aIndex] = ToStored(value);
                }
                else
                {
                    items.Add(ToStored(value));
                }
            }
        }

        public override int Count
        {
            get
            {
                return items.Count;
            }
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                return new List<JSONNode>(items);
            }
        }

        public override void Add(JSONNode aItem)
        {
            items.Add(ToStored(aItem));
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return new List<JSONNode>(items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void WriteTo(StringBuilder aBuilder)
        {
            aBuilder.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    aBuilder.Append(',');
                }
                items[i].WriteTo(aBuilder);
            }
            aBuilder.Append(']');
        }
    }
}
