// Stands in for the game's LitJson JSON value (LitJson.JsonData) with its toInt()/toString()/Contains() extensions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    public class JsonData
    {
        enum Kind { None, Object, Array, String, Int, Long, Double, Boolean }

        Kind mKind;
        object mValue;
        List<JsonData> mList;
        List<KeyValuePair<string, JsonData>> mPairs;
        Dictionary<string, int> mIndexOf;

        public JsonData() { }
        public JsonData(int value) { mKind = Kind.Int; mValue = value; }
        public JsonData(long value) { mKind = Kind.Long; mValue = value; }
        public JsonData(double value) { mKind = Kind.Double; mValue = value; }
        public JsonData(bool value) { mKind = Kind.Boolean; mValue = value; }
        public JsonData(string value) { mKind = value == null ? Kind.None : Kind.String; mValue = value; }

        internal static JsonData NewObject()
        {
            JsonData d = new JsonData();
            d.EnsureObject();
            return d;
        }

        internal static JsonData NewArray()
        {
            JsonData d = new JsonData();
            d.EnsureArray();
            return d;
        }

        internal bool IsObjectKind { get { return mKind == Kind.Object; } }
        internal bool IsArrayKind { get { return mKind == Kind.Array; } }
        internal bool IsNullKind { get { return mKind == Kind.None; } }
        internal bool IsStringKind { get { return mKind == Kind.String; } }
        internal bool IsBoolKind { get { return mKind == Kind.Boolean; } }
        internal List<JsonData> Items { get { return mList; } }
        internal List<KeyValuePair<string, JsonData>> Pairs { get { return mPairs; } }
        internal object RawValue { get { return mValue; } }

        // A key read on an object that lacks it throws, as LitJson does; callers test Contains() first.
        public JsonData this[string key]
        {
            get
            {
                if (key == null) throw new ArgumentNullException("key");
                if (mKind != Kind.Object && mKind != Kind.None)
                    throw new InvalidOperationException("JsonData: reading key '" + key + "' on a " + mKind + " value");
                int index;
                if (mIndexOf == null || !mIndexOf.TryGetValue(key, out index))
                    throw new KeyNotFoundException("JsonData: no key '" + key + "'");
                return mPairs[index].Value;
            }
            set
            {
                if (key == null) throw new ArgumentNullException("key");
                EnsureObject();
                int index;
                if (mIndexOf.TryGetValue(key, out index))
                    mPairs[index] = new KeyValuePair<string, JsonData>(key, value);
                else
                {
                    mIndexOf[key] = mPairs.Count;
                    mPairs.Add(new KeyValuePair<string, JsonData>(key, value));
                }
            }
        }

        // On an object an int index is the position among its keys, as in LitJson.
        public JsonData this[int index]
        {
            get
            {
                if (mKind == Kind.Array) return mList[index];
                if (mKind == Kind.Object) return mPairs[index].Value;
                throw new InvalidOperationException("JsonData: reading index " + index + " on a " + mKind + " value");
            }
            set
            {
                if (mKind == Kind.None) EnsureArray();
                if (mKind == Kind.Array) mList[index] = value;
                else if (mKind == Kind.Object) mPairs[index] = new KeyValuePair<string, JsonData>(mPairs[index].Key, value);
                else throw new InvalidOperationException("JsonData: setting index " + index + " on a " + mKind + " value");
            }
        }

        public int Count
        {
            get
            {
                if (mKind == Kind.Array) return mList.Count;
                if (mKind == Kind.Object) return mPairs.Count;
                if (mKind == Kind.None) return 0;
                throw new InvalidOperationException("JsonData: Count on a " + mKind + " value");
            }
        }

        public bool Contains(string key)
        {
            return mKind == Kind.Object && key != null && mIndexOf.ContainsKey(key);
        }

        public int Add(JsonData value)
        {
            EnsureArray();
            mList.Add(value);
            return mList.Count - 1;
        }

        void EnsureObject()
        {
            if (mKind == Kind.Object) return;
            if (mKind != Kind.None) throw new InvalidOperationException("JsonData: a " + mKind + " value is not an object");
            mKind = Kind.Object;
            mValue = null;
            mPairs = new List<KeyValuePair<string, JsonData>>();
            mIndexOf = new Dictionary<string, int>();
        }

        void EnsureArray()
        {
            if (mKind == Kind.Array) return;
            if (mKind != Kind.None) throw new InvalidOperationException("JsonData: a " + mKind + " value is not an array");
            mKind = Kind.Array;
            mValue = null;
            mList = new List<JsonData>();
        }

        // Lenient conversions: numbers stored as text are read as numbers, null reads as 0 / "" / false.
        public int toInt()
        {
            switch (mKind)
            {
                case Kind.Int: return (int)mValue;
                case Kind.Long: return (int)(long)mValue;
                case Kind.Double: return (int)(double)mValue;
                case Kind.Boolean: return (bool)mValue ? 1 : 0;
                case Kind.None: return 0;
                case Kind.String: return (int)ParseLong((string)mValue);
            }
            throw new InvalidCastException("JsonData: toInt() on a " + mKind + " value");
        }

        public long toLong()
        {
            switch (mKind)
            {
                case Kind.Int: return (int)mValue;
                case Kind.Long: return (long)mValue;
                case Kind.Double: return (long)(double)mValue;
                case Kind.Boolean: return (bool)mValue ? 1 : 0;
                case Kind.None: return 0;
                case Kind.String: return ParseLong((string)mValue);
            }
            throw new InvalidCastException("JsonData: toLong() on a " + mKind + " value");
        }

        public double toDouble()
        {
            switch (mKind)
            {
                case Kind.Int: return (int)mValue;
                case Kind.Long: return (long)mValue;
                case Kind.Double: return (double)mValue;
                case Kind.Boolean: return (bool)mValue ? 1 : 0;
                case Kind.None: return 0;
                case Kind.String:
                    string s = ((string)mValue).Trim();
                    if (s.Length == 0) return 0;
                    return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException("JsonData: toDouble() on a " + mKind + " value");
        }

        public float toFloat()
        {
            return (float)toDouble();
        }

        public bool toBool()
        {
            switch (mKind)
            {
                case Kind.Boolean: return (bool)mValue;
                case Kind.Int: return (int)mValue != 0;
                case Kind.Long: return (long)mValue != 0;
                case Kind.Double: return (double)mValue != 0;
                case Kind.None: return false;
                case Kind.String:
                    string s = ((string)mValue).Trim();
                    if (s.Length == 0 || string.Equals(s, "false", StringComparison.OrdinalIgnoreCase)) return false;
                    if (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase)) return true;
                    return toDouble() != 0;
            }
            throw new InvalidCastException("JsonData: toBool() on a " + mKind + " value");
        }

        public string toString()
        {
            return ToString();
        }

        public string GetString()
        {
            return ToString();
        }

        public void setNumber(int value)
        {
            mKind = Kind.Int;
            mValue = value;
            mList = null;
            mPairs = null;
            mIndexOf = null;
        }

        static long ParseLong(string text)
        {
            string s = text.Trim();
            if (s.Length == 0) return 0;
            long l;
            if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
            double d;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (long)d;
            throw new FormatException("JsonData: '" + text + "' is not a number");
        }

        // Scalars give their text (a string without quotes); objects and arrays give their JSON.
        public override string ToString()
        {
            switch (mKind)
            {
                case Kind.None: return "";
                case Kind.String: return (string)mValue;
                case Kind.Int: return ((int)mValue).ToString(CultureInfo.InvariantCulture);
                case Kind.Long: return ((long)mValue).ToString(CultureInfo.InvariantCulture);
                case Kind.Double: return JsonWriter.DoubleText((double)mValue);
                case Kind.Boolean: return (bool)mValue ? "true" : "false";
            }
            return ToJson();
        }

        public string ToJson()
        {
            StringBuilder sb = new StringBuilder();
            JsonWriter.Write(this, sb);
            return sb.ToString();
        }

        public static implicit operator JsonData(int value) { return new JsonData(value); }
        public static implicit operator JsonData(long value) { return new JsonData(value); }
        public static implicit operator JsonData(double value) { return new JsonData(value); }
        public static implicit operator JsonData(bool value) { return new JsonData(value); }
        public static implicit operator JsonData(string value) { return new JsonData(value); }

        public static explicit operator int(JsonData data) { return data.toInt(); }
        public static explicit operator long(JsonData data) { return data.toLong(); }
        public static explicit operator double(JsonData data) { return data.toDouble(); }
        public static explicit operator bool(JsonData data) { return data.toBool(); }
        public static explicit operator string(JsonData data) { return data == null ? null : data.ToString(); }
    }
}
