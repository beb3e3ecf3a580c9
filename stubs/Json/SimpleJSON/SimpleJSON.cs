// Stands in for SimpleJSON (with the game's ToJsonString()/_ToJsonString()/AsLong additions): builds the JSON that the client posts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return null; }
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return null; }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
            set { }
        }

        public virtual int Count { get { return 0; } }

        public virtual void Add(string key, JSONNode item) { }

        public void Add(JSONNode item)
        {
            Add(null, item);
        }

        public virtual int AsInt
        {
            get { return (int)AsDouble; }
            set { Set(new JSONData(value)); }
        }

        public virtual long AsLong
        {
            get
            {
                long l;
                if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
                return (long)AsDouble;
            }
            set { Set(new JSONData(value)); }
        }

        public virtual float AsFloat
        {
            get { return (float)AsDouble; }
            set { Set(new JSONData(value)); }
        }

        public virtual double AsDouble
        {
            get
            {
                double d;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
                return 0;
            }
            set { Set(new JSONData(value)); }
        }

        public virtual bool AsBool
        {
            get
            {
                string v = Value;
                if (string.Equals(v, "true", StringComparison.OrdinalIgnoreCase)) return true;
                // Numeric text reads by its value here, so "0" gives false; SimpleJSON's AsBool
                // gives true for any non-empty text other than true or false.
                if (string.Equals(v, "false", StringComparison.OrdinalIgnoreCase) || v.Length == 0) return false;
                return AsDouble != 0;
            }
            set { Set(new JSONData(value)); }
        }

        // A typed setter on a value node changes the node itself; on a lazy node it puts the value into the parent.
        internal virtual void Set(JSONData value) { }

        internal abstract void WriteTo(StringBuilder sb);

        public string ToJsonString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        public override string ToString()
        {
            return ToJsonString();
        }

        public static implicit operator JSONNode(string value)
        {
            return new JSONData(value);
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        internal static void WriteString(string s, StringBuilder sb)
        {
            LitJson.JsonWriter.WriteString(s, sb);
        }
    }

    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> mPairs = new List<KeyValuePair<string, JSONNode>>();

        int IndexOf(string key)
        {
            for (int i = 0; i < mPairs.Count; i++)
                if (mPairs[i].Key == key) return i;
            return -1;
        }

        // A missing key gives a lazy node: setting a value on it adds the key.
        public override JSONNode this[string key]
        {
            get
            {
                int i = IndexOf(key);
                return i >= 0 ? mPairs[i].Value : new JSONLazyCreator(this, key);
            }
            set { Add(key, value); }
        }

        public override JSONNode this[int index]
        {
            // An index out of range gives a lazy node here, and a set at such an index adds the
            // value under a new key; SimpleJSON's JSONClass returns null for such a get and
            // ignores such a set.
            get { return index >= 0 && index < mPairs.Count ? mPairs[index].Value : new JSONLazyCreator(this, null); }
            set
            {
                if (index >= 0 && index < mPairs.Count) mPairs[index] = new KeyValuePair<string, JSONNode>(mPairs[index].Key, value);
                else Add(null, value);
            }
        }

        public override int Count { get { return mPairs.Count; } }

        public override void Add(string key, JSONNode item)
        {
            if (key == null) key = Guid.NewGuid().ToString();
            int i = IndexOf(key);
            if (i >= 0) mPairs[i] = new KeyValuePair<string, JSONNode>(key, item);
            else mPairs.Add(new KeyValuePair<string, JSONNode>(key, item));
        }

        internal override void WriteTo(StringBuilder sb)
        {
            WriteOpen(sb);
            sb.Append('}');
        }

        void WriteOpen(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < mPairs.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(mPairs[i].Key, sb);
                sb.Append(':');
                if (mPairs[i].Value == null) sb.Append("null");
                else mPairs[i].Value.WriteTo(sb);
            }
        }

        // closeBrace false leaves the object open, so that the caller can append more members and the '}'.
        public string _ToJsonString(bool closeBrace)
        {
            StringBuilder sb = new StringBuilder();
            WriteOpen(sb);
            if (closeBrace) sb.Append('}');
            return sb.ToString();
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> mList = new List<JSONNode>();

        // An index past the end gives a lazy node: setting a value on it appends.
        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < mList.Count ? mList[index] : new JSONLazyCreator(this, null); }
            set
            {
                if (index >= 0 && index < mList.Count) mList[index] = value;
                else mList.Add(value);
            }
        }

        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, null); }
            set { mList.Add(value); }
        }

        public override int Count { get { return mList.Count; } }

        public override void Add(string key, JSONNode item)
        {
            mList.Add(item);
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < mList.Count; i++)
            {
                if (i > 0) sb.Append(',');
                if (mList[i] == null) sb.Append("null");
                else mList[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    // A value: text, or a number / bool written without quotes.
    public class JSONData : JSONNode
    {
        string mData;
        bool mBare;

        public JSONData(string data) { mData = data ?? ""; }
        public JSONData(int data) { SetBare(data.ToString(CultureInfo.InvariantCulture)); }
        public JSONData(long data) { SetBare(data.ToString(CultureInfo.InvariantCulture)); }
        public JSONData(float data) { SetBare(((double)data).ToString("R", CultureInfo.InvariantCulture)); }
        public JSONData(double data) { SetBare(data.ToString("R", CultureInfo.InvariantCulture)); }
        public JSONData(bool data) { SetBare(data ? "true" : "false"); }

        void SetBare(string text)
        {
            mData = text;
            mBare = true;
        }

        public override string Value
        {
            get { return mData; }
            set { mData = value ?? ""; mBare = false; }
        }

        internal override void Set(JSONData value)
        {
            mData = value.mData;
            mBare = value.mBare;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            if (mBare) sb.Append(mData);
            else WriteString(mData, sb);
        }
    }

    /// <summary>
    /// No == operator is defined here, so the lazy node for a missing key is not equal to null and
    /// converts to "" as a string; in SimpleJSON it compares equal to null and converts to null.
    /// </summary>
    internal class JSONLazyCreator : JSONNode
    {
        JSONNode mParent;
        JSONNode mCreated;
        readonly string mKey;

        public JSONLazyCreator(JSONNode parent, string key)
        {
            mParent = parent;
            mKey = key;
        }

        void Put(JSONNode value)
        {
            if (mParent != null) mParent.Add(mKey, value);
            mParent = null;
        }

        internal override void Set(JSONData value)
        {
            if (mCreated != null) mCreated.Set(value);
            else Child(value);
        }

        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(Child(new JSONClass()), key); }
            set { Child(new JSONClass()).Add(key, value); }
        }

        public override JSONNode this[int index]
        {
            get { return new JSONLazyCreator(Child(new JSONArray()), null); }
            set { Child(new JSONArray()).Add(null, value); }
        }

        public override void Add(string key, JSONNode item)
        {
            JSONNode child = key == null ? (JSONNode)new JSONArray() : new JSONClass();
            Child(child).Add(key, item);
        }

        JSONNode Child(JSONNode node)
        {
            if (mCreated == null)
            {
                mCreated = node;
                Put(node);
            }
            return mCreated;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
