// Replacement for the SimpleJSON library used by the game: the node of a single value.
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A string, number, true/false or null. The value is kept as text; what kind it is decides
    /// only how it is written: strings quoted, numbers and true/false bare, null as null.
    /// </summary>
    internal sealed class JSONData : JSONNode
    {
        internal enum Kind
        {
            String,
            Number,
            Boolean,
            Null
        }

        private string text;
        private Kind kind;

        private JSONData(string aText, Kind aKind)
        {
            text = aText;
            kind = aKind;
        }

        internal static JSONData CreateString(string aText)
        {
            return new JSONData(aText, Kind.String);
        }

        internal static JSONData CreateNumber(string aText)
        {
            return new JSONData(aText, Kind.Number);
        }

        internal static JSONData CreateBoolean(bool aValue)
        {
            return new JSONData(aValue ? "true" : "false", Kind.Boolean);
        }

        internal static JSONData CreateNull()
        {
            return new JSONData(string.Empty, Kind.Null);
        }

        /// <summary>The text of the value; setting it makes the value a string.</summary>
        public override string Value
        {
            get
            {
                return text;
            }
            set
            {
                if (value == null)
                {
                    text = string.Empty;
                    kind = Kind.Null;
                }
                else
                {
                    text = value;
                    kind = Kind.String;
                }
            }
        }

        internal override bool IsNullLike
        {
            get
            {
                return kind == Kind.Null;
            }
        }

        internal override void SetNumber(string aText)
        {
            text = aText;
            kind = Kind.Number;
        }

        internal override void WriteTo(StringBuilder aBuilder)
        {
            switch (kind)
            {
                case Kind.String:
                    WriteString(aBuilder, text);
                    break;
                case Kind.Null:
                    aBuilder.Append("null");
                    break;
                default:
                    aBuilder.Append(text);
                    break;
            }
        }
    }
}
