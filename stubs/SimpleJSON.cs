// Stand-in for the SimpleJSON library: Parse, the indexers and Value, handed on to System.Text.Json.
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		readonly JsonElement element;

		internal JSONNode(JsonElement element) { this.element = element; }

		/// <summary>A missing item is an empty node whose Value is empty.</summary>
		public JSONNode this[int index]
		{
			get
			{
				bool found = element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength();
				return new JSONNode(found ? element[index] : default(JsonElement));
			}
		}

		public JSONNode this[string key]
		{
			get
			{
				JsonElement value = default(JsonElement);
				if (element.ValueKind == JsonValueKind.Object) element.TryGetProperty(key, out value);
				return new JSONNode(value);
			}
		}

		public string Value
		{
			get
			{
				switch (element.ValueKind)
				{
					case JsonValueKind.String: return element.GetString();
					case JsonValueKind.Undefined: case JsonValueKind.Null: return string.Empty;
					default: return element.GetRawText();
				}
			}
		}
	}

	public static class JSON
	{
		/// <summary>Text that is not JSON gives null.</summary>
		public static JSONNode Parse(string text)
		{
			try
			{
				using (JsonDocument document = JsonDocument.Parse(text))
					return new JSONNode(document.RootElement.Clone());
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}
}
