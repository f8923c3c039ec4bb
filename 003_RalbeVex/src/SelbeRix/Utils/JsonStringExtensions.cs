using SimpleJSON;

namespace SelbeRix.Utils
{
    public static class JsonStringExtensions
    {
        /// <summary>
        /// The JSON object in the text, or an empty object when the text is empty, is not JSON or
        /// holds something other than an object.
        /// </summary>
        public static JSONNode GetJsonMap(this string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    JSONNode node = JSONNode.Parse(text);
                    if (node is JSONClass)
                    {
                        return node;
                    }
                }
                catch (System.FormatException)
                {
                }
            }
            return new JSONClass();
        }
    }
}
