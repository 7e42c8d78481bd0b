// Stand-in for the one LitJson overload the game calls that the served LitJson 0.19.0 lacks:
// JsonMapper.ToObject<T>(string json, bool skipNonMembers), from the modified LitJson the game was
// built with. It hands on to the real package, telling its reader whether JSON members that the
// target type lacks are skipped. It sits in the global namespace so that callers writing
// LitJson.JsonMapper in full reach it too.
using LitJson;

public static class JsonMapperExtensions
{
	extension (JsonMapper)
	{
		public static T ToObject<T> (string json, bool skipNonMembers)
		{
			var reader = new JsonReader (json);
			reader.SkipNonMembers = skipNonMembers;
			return JsonMapper.ToObject<T> (reader);
		}
	}
}
