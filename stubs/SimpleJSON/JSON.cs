// Replacement for the SimpleJSON library used by the game: the static entry point for parsing.
namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Same as JSONNode.Parse.</summary>
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
