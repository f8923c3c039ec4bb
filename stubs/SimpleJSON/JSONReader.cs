// Replacement for the SimpleJSON library used by the game: turns JSON text into nodes.
using System;
using System.Text.Json;

namespace SimpleJSON
{
    internal static class JSONReader
    {
        /// <summary>
        /// Parses JSON text into nodes. Null, empty or blank text gives null. Numbers keep their
        /// text as written. With aLenient set, comments and trailing commas are skipped.
        /// </summary>
        internal static JSONNode Read(string aJSON, bool aLenient)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return null;
            }
            JsonDocumentOptions options = new JsonDocumentOptions();
            // Deeper nesting fails with FormatException here. SimpleJSON itself parses with its
            // own stack and sets no depth limit.
            options.MaxDepth = 256;
            if (aLenient)
            {
                options.CommentHandling = JsonCommentHandling.Skip;
                options.AllowTrailingCommas = true;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(aJSON, options))
                {
                    return Convert(document.RootElement);
                }
            }
            catch (JsonException e)
            {
                throw new FormatException("Malformed JSON: " + e.Message, e);
            }
        }

        private static JSONNode Convert(JsonElement aElement)
        {
            switch (aElement.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty property in aElement.EnumerateObject())
                    {
                        obj[property.Name] = Convert(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement item in aElement.EnumerateArray())
                    {
                        array.Add(Convert(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return JSONData.CreateString(aElement.GetString());
                case JsonValueKind.Number:
                    return JSONData.CreateNumber(aElement.GetRawText());
                case JsonValueKind.True:
                    return JSONData.CreateBoolean(true);
                case JsonValueKind.False:
                    return JSONData.CreateBoolean(false);
                default:
                    return JSONData.CreateNull();
            }
        }
    }
}
