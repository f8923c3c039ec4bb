// Replacement for the SimpleJSON library used by the game: the JSON object node.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>A JSON object; its keys keep the order in which they were first set.</summary>
    public class JSONClass : JSONNode
    {
        private readonly OrderedDictionary<string, JSONNode> members = new OrderedDictionary<string, JSONNode>();

        public JSONClass()
        {
        }

        /// <summary>
        /// The value under a key. A missing key gives a node equal to null; assigning into that
        /// node adds the key here. Setting a key replaces its value in place or appends it.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode value;
                if (aKey != null && members.TryGetValue(aKey, out value))
                {
                    return value;
                }
                return new JSONMissing(aKey == null ? null : this, aKey);
            }
            set
            {
                if (aKey == null)
                {
                    return;
                }
                members[aKey] = ToStored(value);
            }
        }

        /// <summary>The value at a position in key order.</summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex >= 0 && aIndex < members.Count)
                {
                    return members.GetAt(aIndex).Value;
                }
                return new JSONMissing(null, null);
            }
            set
            {
                if (aIndex >= 0 && aIndex < members.Count)
                {
                    members.SetAt(aIndex, ToStored(value));
                }
            }
        }

        public override int Count
        {
            get
            {
                return members.Count;
            }
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                return new List<JSONNode>(members.Values);
            }
        }

        public override IEnumerable<string> Keys
        {
            get
            {
                return new List<string>(members.Keys);
            }
        }

        /// <summary>Adds a value under the first numeric key ("0", "1", ...) not yet in use.</summary>
        public override void Add(JSONNode aItem)
        {
            int number = members.Count;
            while (members.ContainsKey(number.ToString()))
            {
                number++;
            }
            members[number.ToString()] = ToStored(aItem);
        }

        internal override void WriteTo(StringBuilder aBuilder)
        {
            aBuilder.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> member in members)
            {
                if (!first)
                {
                    aBuilder.Append(',');
                }
                first = false;
                WriteString(aBuilder, member.Key);
                aBuilder.Append(':');
                member.Value.WriteTo(aBuilder);
            }
            aBuilder.Append('}');
        }
    }
}
