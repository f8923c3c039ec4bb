// Replacement for the SimpleJSON library used by the game: the node read from a missing key.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// What reading a missing key or position gives. It compares equal to null and reads as "",
    /// 0 and no children. Assigning into it fills it with an object, array or value and adds
    /// that to the node it was read from (under its key, or appended to an array), creating
    /// missing parents the same way, so node["a"]["b"] = x builds the whole chain. After that it
    /// stands for what it was filled with.
    /// </summary>
    internal sealed class JSONMissing : JSONNode
    {
        private readonly JSONNode parent;
        private readonly string key;
        private JSONNode filled;

        /// <param name="aParent">The node it was read from, or null when it joins nothing.</param>
        /// <param name="aKey">Its key in the parent; null to append to the parent as an array.</param>
        internal JSONMissing(JSONNode aParent, string aKey)
        {
            parent = aParent;
            key = aKey;
        }

        internal JSONNode Filled
        {
            get
            {
                return filled;
            }
        }

        public override JSONNode this[string aKey]
        {
            get
            {
                if (!(filled is null))
                {
                    return filled[aKey];
                }
                return new JSONMissing(aKey == null ? null : this, aKey);
            }
            set
            {
                Fill(true)[aKey] = value;
            }
        }

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (!(filled is null))
                {
                    return filled[aIndex];
                }
                return new JSONMissing(this, null);
            }
            set
            {
                Fill(false)[aIndex] = value;
            }
        }

        public override string Value
        {
            get
            {
                if (!(filled is null))
                {
                    return filled.Value;
                }
                return string.Empty;
            }
            set
            {
                if (!(filled is null))
                {
                    filled.Value = value;
                }
                else
                {
                    Attach(value == null ? JSONData.CreateNull() : JSONData.CreateString(value));
                }
            }
        }

        public override int Count
        {
            get
            {
                return !(filled is null) ? filled.Count : 0;
            }
        }

        public override IEnumerable<JSONNode> Childs
        {
            get
            {
                return !(filled is null) ? filled.Childs : new JSONNode[0];
            }
        }

        public override IEnumerable<string> Keys
        {
            get
            {
                return !(filled is null) ? filled.Keys : new string[0];
            }
        }

        public override void Add(JSONNode aItem)
        {
            Fill(false).Add(aItem);
        }

        public override JSONArray AsArray
        {
            get
            {
                return !(filled is null) ? filled.AsArray : null;
            }
        }

        internal override bool IsNullLike
        {
            get
            {
                return filled is null || filled.IsNullLike;
            }
        }

        internal override void SetNumber(string aText)
        {
            if (!(filled is null))
            {
                filled.SetNumber(aText);
            }
            else
            {
                Attach(JSONData.CreateNumber(aText));
            }
        }

        internal override void WriteTo(StringBuilder aBuilder)
        {
            if (!(filled is null))
            {
                filled.WriteTo(aBuilder);
            }
        }

        /// <summary>What it was filled with, or a new object (or array) put in its place.</summary>
        private JSONNode Fill(bool aAsObject)
        {
            if (!(filled is null))
            {
                return filled;
            }
            if (aAsObject)
            {
                Attach(new JSONClass());
            }
            else
            {
                Attach(new JSONArray());
            }
            return filled;
        }

        private void Attach(JSONNode aNode)
        {
            filled = aNode;
            if (parent is null)
            {
                return;
            }
            if (key != null)
            {
                parent[key] = aNode;
            }
            else
            {
                parent.Add(aNode);
            }
        }
    }
}
