// Stand-in for the SimpleJSON plugin: JSON.Parse and JSONNode (the parsing is System.Text.Json's).
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// The parsed tree, or null when the text is not JSON.
        /// </summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(text))
                {
                    return JSONNode.From(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// An object, array or value. Indexing a missing key or index gives an empty node (Value "",
    /// Count 0), so chains of lookups never throw.
    /// </summary>
    public class JSONNode
    {
        private enum Kind { Missing, Object, Array, Value }

        private Kind kind;
        private string value = "";
        private string json = "";
        private readonly Dictionary<string, JSONNode> members = new Dictionary<string, JSONNode>();
        private readonly List<JSONNode> items = new List<JSONNode>();

        internal static JSONNode From(JsonElement element)
        {
            JSONNode node = new JSONNode();
            node.json = element.GetRawText();
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    node.kind = Kind.Object;
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        JSONNode child = From(property.Value);
                        // A repeated key keeps only its last value under that key, but both values
                        // still count in Count and in index order; SimpleJSON keeps a single entry
                        // for the key.
                        node.members[property.Name] = child;
                        node.items.Add(child);
                    }
                    break;
                case JsonValueKind.Array:
                    node.kind = Kind.Array;
                    foreach (JsonElement item in element.EnumerateArray())
                        node.items.Add(From(item));
                    break;
                case JsonValueKind.String:
                    node.kind = Kind.Value;
                    node.value = element.GetString();
                    break;
                // A JSON null gives Value "" in this stub, where SimpleJSON's null node gives
                // "null".
                case JsonValueKind.Null:
                    node.kind = Kind.Value;
                    break;
                default:
                    node.kind = Kind.Value;
                    // Numbers keep their text as written, so 1.50 stays "1.50"; SimpleJSON stores
                    // a double and prints it back as "1.5".
                    node.value = element.GetRawText();
                    break;
            }
            return node;
        }

        public JSONNode this[string key]
        {
            get
            {
                JSONNode child;
                if (key != null && members.TryGetValue(key, out child))
                    return child;
                return new JSONNode();
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                if (index >= 0 && index < items.Count)
                    return items[index];
                return new JSONNode();
            }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public string Value
        {
            get { return value; }
        }

        public int AsInt
        {
            get
            {
                double number;
                if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
                    return (int)number;
                return 0;
            }
        }

        public bool AsBool
        {
            get
            {
                bool flag;
                if (bool.TryParse(value, out flag))
                    return flag;
                return !string.IsNullOrEmpty(value);
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.value;
        }

        public override string ToString()
        {
            return json;
        }
    }
}
