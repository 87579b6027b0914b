// Stands in for SimpleJSON (the small JSON reader that BusinessLogic/ShellFormer.cs reads mapPresets.json
// with): only the members the built code uses, parsed with System.Text.Json underneath. As in SimpleJSON,
// a missing key gives an empty node (Value "", AsInt 0) and AsArray is null for anything but an array.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		private static readonly JsonDocumentOptions options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip
		};

		public static JSONNode Parse(string aJSON)
		{
			using (JsonDocument document = JsonDocument.Parse(aJSON, options))
			{
				return JSONNode.From(document.RootElement);
			}
		}
	}

	public class JSONNode
	{
		private Dictionary<string, JSONNode> fields;
		private string value = string.Empty;

		public JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				if (fields != null && fields.TryGetValue(aKey, out node))
				{
					return node;
				}
				return new JSONNode();
			}
		}

		public string Value
		{
			get { return value; }
		}

		public int AsInt
		{
			get
			{
				int result;
				return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
			}
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public static explicit operator string(JSONNode node)
		{
			return node == null ? null : node.Value;
		}

		internal static JSONNode From(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JSONNode obj = new JSONNode();
					obj.fields = new Dictionary<string, JSONNode>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						obj.fields[property.Name] = From(property.Value);
					}
					return obj;
				case JsonValueKind.Array:
					JSONArray array = new JSONArray();
					foreach (JsonElement item in element.EnumerateArray())
					{
						array.Add(From(item));
					}
					return array;
				case JsonValueKind.String:
					return new JSONNode { value = element.GetString() };
				// A JSON null gives an empty node whose Value is "" in this stub, unlike
				// SimpleJSON, which gives a JSONNull whose Value is "null".
				case JsonValueKind.Null:
				case JsonValueKind.Undefined:
					return new JSONNode();
				default:
					return new JSONNode { value = element.GetRawText() };
			}
		}
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> childs = new List<JSONNode>();

		public IEnumerable<JSONNode> Childs
		{
			get { return childs; }
		}

		internal void Add(JSONNode node)
		{
			childs.Add(node);
		}
	}
}
