// Stand-in for the Unity engine: form fields to send with a WWW request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    /// <summary>Fields sent as an application/x-www-form-urlencoded body (UTF-8, in the order added).</summary>
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public WWWForm()
        {
        }

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>The encoded body, such as "name=value&amp;other=1".</summary>
        public byte[] data
        {
            get
            {
                StringBuilder body = new StringBuilder();
                foreach (KeyValuePair<string, string> entry in m_Fields)
                {
                    if (body.Length > 0)
                    {
                        body.Append('&');
                    }
                    body.Append(Uri.EscapeDataString(entry.Key));
                    body.Append('=');
                    body.Append(Uri.EscapeDataString(entry.Value));
                }
                return Encoding.UTF8.GetBytes(body.ToString());
            }
        }

        /// <summary>The headers to send with data: its Content-Type.</summary>
        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = "application/x-www-form-urlencoded";
                return result;
            }
        }
    }
}
