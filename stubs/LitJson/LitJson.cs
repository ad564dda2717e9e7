// Stand-in of LitJson (JsonMapper.ToObject, JsonData), written for this project; parsing is done by System.Text.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LitJson
{
    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            JsonNode node = JsonNode.Parse(json, null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            return node == null ? null : new JsonData(node);
        }
    }

    public class JsonData
    {
        readonly JsonNode node;

        internal JsonData(JsonNode node)
        {
            this.node = node;
        }

        public JsonData this[string key]
        {
            get
            {
                JsonObject obj = node as JsonObject ?? throw new InvalidOperationException("Instance of JsonData is not a dictionary");
                if (!obj.TryGetPropertyValue(key, out JsonNode value))
                    throw new KeyNotFoundException("The given key '" + key + "' was not present in the dictionary.");
                return value == null ? null : new JsonData(value);
            }
        }

        public JsonData this[int index]
        {
            get
            {
                JsonNode value;
                if (node is JsonObject obj)
                    value = obj.GetAt(index).Value;
                else if (node is JsonArray array)
                    value = array[index];
                else
                    throw new InvalidOperationException("Instance of JsonData is not a collection");
                return value == null ? null : new JsonData(value);
            }
        }

        public int Count
        {
            get
            {
                if (node is JsonObject obj)
                    return obj.Count;
                if (node is JsonArray array)
                    return array.Count;
                throw new InvalidOperationException("Instance of JsonData is not a collection");
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                JsonObject obj = node as JsonObject ?? throw new InvalidOperationException("Instance of JsonData is not a dictionary");
                return obj.Select(pair => pair.Key).ToList();
            }
        }

        public string ToJson() => node.ToJsonString();

        public override string ToString()
        {
            switch (node.GetValueKind())
            {
                case JsonValueKind.Object:
                    return "JsonData object";
                case JsonValueKind.Array:
                    return "JsonData array";
                case JsonValueKind.String:
                    return node.GetValue<string>();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return node.GetValue<bool>().ToString();
                default:
                    JsonValue value = node.AsValue();
                    if (value.TryGetValue(out int i))
                        return i.ToString();
                    if (value.TryGetValue(out long l))
                        return l.ToString();
                    return value.GetValue<double>().ToString();
            }
        }
    }
}
