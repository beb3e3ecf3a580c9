// Stands in for the JSONObject name that KAwardShowUnit uses for a row of the game's JSON tables: a view of a LitJson.JsonData.
using LitJson;

public class JSONObject
{
    readonly JsonData mData;

    JSONObject(JsonData data)
    {
        mData = data;
    }

    public JsonData this[string key]
    {
        get { return mData[key]; }
    }

    public static implicit operator JSONObject(JsonData data)
    {
        return data == null ? null : new JSONObject(data);
    }
}
