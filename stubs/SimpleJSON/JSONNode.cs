// Replacement for the SimpleJSON library used by the game: the base of every JSON node.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A node of a JSON tree: an object (JSONClass), an array (JSONArray) or a single value.
    /// Values are held as text, so Value of a number gives its text and AsInt parses a string
    /// such as "5". Reading a key or index that is not there gives a stand-in node that compares
    /// equal to null, reads as "" and 0, and joins the tree once something is assigned into it.
    /// </summary>
    public abstract class JSONNode
    {
        internal JSONNode()
        {
        }

        /// <summary>The child under a key; a missing key gives a node equal to null.</summary>
        public virtual JSONNode this[string aKey]
        {
            get
            {
                return new JSONMissing(null, aKey);
            }
            set
            {
            }
        }

        /// <summary>The child at a position; a missing position gives a node equal to null.</summary>
        public virtual JSONNode this[int aIndex]
        {
            get
            {
                return new JSONMissing(null, null);
            }
            set
            {
            }
        }

        /// <summary>The text of a value node; "" for objects, arrays and missing nodes.</summary>
        public virtual string Value
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>The number of children of an object or array; 0 otherwise.</summary>
        public virtual int Count
        {
            get
            {
                return 0;
            }
        }

        /// <summary>The children of an object (its values in key order) or of an array.</summary>
        public virtual IEnumerable<JSONNode> Childs
        {
            get
            {
                return new JSONNode[0];
            }
        }

        /// <summary>The keys of an object in their order; none for other nodes.</summary>
        public virtual IEnumerable<string> Keys
        {
            get
            {
                return new string[0];
            }
        }

        /// <summary>Appends a child to an array.</summary>
        public virtual void Add(JSONNode aItem)
        {
        }

        public int AsInt
        {
            get
            {
                string text = Value;
                int result;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
                double d;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                    && d >= int.MinValue && d <= int.MaxValue)
                {
                    return (int)d;
                }
                return 0;
            }
            set
            {
                SetNumber(value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public float AsFloat
        {
            get
            {
                float result;
                if (float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
                return 0f;
            }
            set
            {
                if (float.IsFinite(value))
                {
                    SetNumber(value.ToString("R", CultureInfo.InvariantCulture));
                }
                else
                {
                    Value = value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        public double AsDouble
        {
            get
            {
                double result;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
                return 0.0;
            }
            set
            {
                if (double.IsFinite(value))
                {
                    SetNumber(value.ToString("R", CultureInfo.InvariantCulture));
                }
                else
                {
                    Value = value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>This node as an array, or null when it is not one.</summary>
        public virtual JSONArray AsArray
        {
            get
            {
                return this as JSONArray;
            }
        }

        /// <summary>True for missing nodes and JSON null, which compare equal to null.</summary>
        internal virtual bool IsNullLike
        {
            get
            {
                return false;
            }
        }

        /// <summary>Turns a value node into a number with the given text.</summary>
        internal virtual void SetNumber(string aText)
        {
        }

        /// <summary>Writes this node as compact JSON.</summary>
        internal abstract void WriteTo(StringBuilder aBuilder);

        /// <summary>The node as compact JSON text; "" for a missing node.</summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            WriteTo(builder);
            return builder.ToString();
        }

        public static JSONNode Parse(string aJSON)
        {
            return JSONReader.Read(aJSON, false);
        }

        /// <summary>
        /// Parses JSON text; with aLenient set, comments and trailing commas are accepted too.
        /// Empty text gives null; malformed text throws a FormatException.
        /// </summary>
        public static JSONNode Parse(string aJSON, bool aLenient)
        {
            return JSONReader.Read(aJSON, aLenient);
        }

        public static implicit operator JSONNode(string aValue)
        {
            if (aValue == null)
            {
                return JSONData.CreateNull();
            }
            return JSONData.CreateString(aValue);
        }

        /// <summary>
        /// The text of a value node ("" for a missing one); objects and arrays give their JSON
        /// text, so that "text" + node shows the node.
        /// </summary>
        public static implicit operator string(JSONNode aNode)
        {
            if (aNode is null)
            {
                return null;
            }
            JSONMissing missing = aNode as JSONMissing;
            if (!(missing is null) && !(missing.Filled is null))
            {
                aNode = missing.Filled;
            }
            if (aNode is JSONClass || aNode is JSONArray)
            {
                return aNode.ToString();
            }
            return aNode.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = a is null || a.IsNullLike;
            JSONNode bNode = b as JSONNode;
            bool bNull = b is null || (!(bNode is null) && bNode.IsNullLike);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            if (IsNullLike)
            {
                return 0;
            }
            return RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// The node stored when a value is placed in an object or array: C# null and unfilled
        /// missing nodes are stored as JSON null, a filled missing node as what it was filled with.
        /// </summary>
        internal static JSONNode ToStored(JSONNode aValue)
        {
            if (aValue is null)
            {
                return JSONData.CreateNull();
            }
            JSONMissing missing = aValue as JSONMissing;
            if (!(missing is null))
            {
                JSONNode filled = missing.Filled;
                if (filled is null)
                {
                    return JSONData.CreateNull();
                }
                return filled;
            }
            return aValue;
        }

        /// <summary>Writes a string as a quoted JSON string.</summary>
        internal static void WriteString(StringBuilder aBuilder, string aText)
        {
            aBuilder.Append('"');
            foreach (char c in aText)
            {
                switch (c)
                {
                    case '"':
                        aBuilder.Append("\\\"");
                        break;
                    case '\\':
                        aBuilder.Append("\\\\");
                        break;
                    case '\b':
                        aBuilder.Append("\\b");
                        break;
                    case '\f':
                        aBuilder.Append("\\f");
                        break;
                    case '\n':
                        aBuilder.Append("\\n");
                        break;
                    case '\r':
                        aBuilder.Append("\\r");
                        break;
                    case '\t':
                        aBuilder.Append("\\t");
                        break;
                    default:
                        if (c < ' ')
                        {
                            aBuilder.Append("\\u");
                            aBuilder.Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            aBuilder.Append(c);
                        }
                        break;
                }
            }
            aBuilder.Append('"');
        }
    }
}
