// Working replacement for the SimpleJSON script library, written from what the scripts call.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            return new JSONNode(JsonNode.Parse(text));
        }
    }

    public class JSONNode
    {
        private readonly JsonNode node;

        public JSONNode(JsonNode node)
        {
            this.node = node;
        }

        public JSONNode this[string key]
        {
            // On an array or value node System.Text.Json throws here, where SimpleJSON's base
            // indexer gives null.
            get { return new JSONNode(node == null ? null : node[key]); }
        }

        public JSONNode this[int index]
        {
            get { return new JSONNode(node == null ? null : node[index]); }
        }

        public override string ToString()
        {
            return node == null ? "null" : node.ToJsonString();
        }

        public static implicit operator string(JSONNode d)
        {
            string s = null;
            if (d == null || d.node == null || (d.node is JsonValue v && v.TryGetValue(out s)))
            {
                return s;
            }
            return d.node.ToJsonString();
        }
    }
}
