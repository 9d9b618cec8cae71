// Stand-in for the JsonFx.Json library, which is not served here: the calls the scripts make,
// handed on to System.Text.Json with public fields included.
using System;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonDeserializationException : Exception
	{
		public JsonDeserializationException(string message, Exception inner) : base(message, inner) { }
	}

	static class JsonOptions
	{
		public static readonly JsonSerializerOptions Fields = new JsonSerializerOptions { IncludeFields = true };
	}

	public static class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			try {
				return JsonSerializer.Deserialize<T>(value, JsonOptions.Fields);
			} catch (JsonException e) {
				throw new JsonDeserializationException(e.Message, e);
			}
		}
	}

	public static class JsonWriter
	{
		public static string Serialize(object value)
		{
			return JsonSerializer.Serialize(value, value.GetType(), JsonOptions.Fields);
		}
	}
}
