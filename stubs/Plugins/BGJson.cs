// Stand-in for the SDK's JSON helper: hands on to LitJson.
using System.Collections.Generic;
using LitJson;

public static class BGJson
{
	/// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, numbers int, long or double.</summary>
	public static Dictionary<string, object> fromJSONDict(string json)
	{
		return (Dictionary<string, object>)Plain(JsonMapper.ToObject(json));
	}

	public static string toJSON(Dictionary<string, object> dict) { return JsonMapper.ToJson(dict); }

	static object Plain(JsonData d)
	{
		if (d == null)
			return null;
		if (d.IsObject)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (string key in d.Keys)
				dict[key] = Plain(d[key]);
			return dict;
		}
		if (d.IsArray)
		{
			List<object> list = new List<object>();
			for (int i = 0; i < d.Count; i++)
				list.Add(Plain(d[i]));
			return list;
		}
		if (d.IsInt) return (int)d;
		if (d.IsLong) return (long)d;
		if (d.IsDouble) return (double)d;
		if (d.IsBoolean) return (bool)d;
		return (string)d;
	}
}
