// Stand-in for Unity's TextAsset: a text file's bytes and its text.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        string m_Text;

        internal TextAsset(byte[] bytes, string name = "")
        {
            m_Bytes = bytes ?? new byte[0];
            m_Name = name ?? "";
        }

        public string text { get { return m_Text ?? (m_Text = Decode(m_Bytes)); } }

        internal static string Decode(byte[] b)
        {
            if (b == null) return "";
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }

        public override string ToString() { return text; }
    }
}
