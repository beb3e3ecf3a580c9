// Stand-in for Unity's WWWForm: fields posted as application/x-www-form-urlencoded.
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

        public void AddField(string fieldName, string value, Encoding e)
        {
            Encoding enc = e ?? Encoding.UTF8;
            m_Fields.Add(new KeyValuePair<string, string>(HttpUtility.UrlEncode(fieldName ?? "", enc), HttpUtility.UrlEncode(value ?? "", enc)));
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> kv in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(kv.Key).Append('=').Append(kv.Value);
                }
                return Encoding.ASCII.GetBytes(sb.ToString());
            }
        }
    }
}
