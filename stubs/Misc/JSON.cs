// Stand-in for the small JSON parser script behind JSON.ParseJSON (global namespace), written for this project:
// it parses the text with LitJson and returns LitJson's JsonData, which is indexed by member name and gives a
// string member's text back from ToString().
using LitJson;

public static class JSON
{
	public static JsonData ParseJSON(string json)
	{
		return JsonMapper.ToObject(json);
	}
}
