// Stand-in for the SimpleJSON plug-in (the old API with JSONClass and JSONData, plus the game's
// JSONClass.GetKeys()). A real JSON reader and writer; parsing is handed to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    public abstract class JSONNode : IEnumerable
    {
        public virtual JSONNode this[string key] { get { return null; } set { } }
        public virtual string Value { get { return ""; } set { } }

        internal virtual void Add(string key, JSONNode item) { }
        public void Add(JSONNode item) { Add("", item); }
        internal virtual IEnumerable<JSONNode> Children { get { yield break; } }
        public IEnumerator GetEnumerator() { return Children.GetEnumerator(); }

        public virtual int AsInt
        {
            get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }
        public virtual double AsDouble
        {
            get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0d; }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }
        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONClass AsObject { get { return this as JSONClass; } }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }
        public static implicit operator string(JSONNode d) { return (d == null) ? null : d.Value; }

        // A missing key (the lazy node) compares equal to null, as in the old plug-in.
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = a is null || a is JSONLazyCreator;
            bool bNull = b is null || b is JSONLazyCreator;
            return aNull && bNull;
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }
        internal abstract void Write(StringBuilder sb);

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>
        /// Parsing goes through System.Text.Json, so text that is not valid JSON (apart from
        /// trailing commas, which are allowed) throws a JsonException; the old plug-in's own parser
        /// was more lenient and read, for example, unquoted tokens as values.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument doc = JsonDocument.Parse(aJSON, new JsonDocumentOptions { AllowTrailingCommas = true }))
            {
                return From(doc.RootElement);
            }
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) obj[p.Name] = From(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray()) arr.Add(From(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                case JsonValueKind.Number:
                    return new JSONData(e.GetRawText()) { numeric = true };
                case JsonValueKind.True:
                    return new JSONData("true") { numeric = true };
                case JsonValueKind.False:
                    return new JSONData("false") { numeric = true };
                default:
                    // The old plug-in read an unquoted null as the text "null".
                    return new JSONData("null") { numeric = true };
            }
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> list = new List<JSONNode>();

        internal override void Add(string key, JSONNode item) { list.Add(item); }
        internal override IEnumerable<JSONNode> Children { get { return list.ToList(); } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

        int IndexOf(string key) { return items.FindIndex(p => p.Key == key); }

        public override JSONNode this[string key]
        {
            get { int i = IndexOf(key); return i >= 0 ? items[i].Value : new JSONLazyCreator(this, key); }
            set { Add(key, value); }
        }

        internal override void Add(string key, JSONNode item)
        {
            int i = IndexOf(key);
            if (i >= 0) items[i] = new KeyValuePair<string, JSONNode>(key, item);
            else items.Add(new KeyValuePair<string, JSONNode>(key, item));
        }
        internal override IEnumerable<JSONNode> Children { get { return items.Select(p => p.Value).ToList(); } }

        public IEnumerable<string> GetKeys() { return items.Select(p => p.Key).ToList(); }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, items[i].Key);
                sb.Append(':');
                items[i].Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    internal class JSONData : JSONNode
    {
        string data;
        // Numbers and literals are written without quotes.
        internal bool numeric;

        public JSONData(string aData) { data = aData; }
        public JSONData(int aData) { AsInt = aData; }
        public JSONData(double aData) { AsDouble = aData; }

        public override string Value { get { return data; } set { data = value; numeric = false; } }
        public override int AsInt { get { return base.AsInt; } set { base.AsInt = value; numeric = true; } }
        public override double AsDouble { get { return base.AsDouble; } set { base.AsDouble = value; numeric = true; } }

        /// <summary>
        /// A value is written bare only while numeric is set: parsed numbers, parsed true, false
        /// and null, and values stored through AsInt or AsDouble; setting Value clears the flag.
        /// The old plug-in quoted every data value, so {"n":5} is written back as {"n":5} here but
        /// as {"n":"5"} there.
        /// </summary>
        internal override void Write(StringBuilder sb)
        {
            if (numeric && data != null) sb.Append(data);
            else WriteString(sb, data ?? "");
        }
    }

    // The node a missing key gives: equal to null, and created in its parent when it is set or read
    // as a value, as the old plug-in did.
    internal class JSONLazyCreator : JSONNode
    {
        JSONNode node;
        readonly string key;

        public JSONLazyCreator(JSONNode aNode, string aKey) { node = aNode; key = aKey; }

        void Set(JSONNode val)
        {
            if (node == null) return;
            if (key == null) node.Add(val); else node.Add(key, val);
            node = null;
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { JSONClass tmp = new JSONClass(); tmp.Add(aKey, value); Set(tmp); }
        }
        internal override void Add(string aKey, JSONNode item)
        {
            if (aKey == null || aKey == "")
            {
                JSONArray arr = new JSONArray();
                arr.Add(item);
                Set(arr);
            }
            else
            {
                JSONClass obj = new JSONClass();
                obj.Add(aKey, item);
                Set(obj);
            }
        }
        public override string Value { get { return ""; } set { Set(new JSONData(value)); } }
        public override int AsInt
        {
            get { Set(new JSONData(0)); return 0; }
            set { Set(new JSONData(value)); }
        }
        public override double AsDouble
        {
            get { Set(new JSONData(0d)); return 0d; }
            set { Set(new JSONData(value)); }
        }
        public override JSONArray AsArray { get { JSONArray tmp = new JSONArray(); Set(tmp); return tmp; } }
        public override JSONClass AsObject { get { JSONClass tmp = new JSONClass(); Set(tmp); return tmp; } }

        internal override void Write(StringBuilder sb) { sb.Append("\"\""); }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
    }
}
