/*
 * Keeps a string-keyed dictionary that is loaded from and saved to one file as JSON, through
 * HERO.FileUtil's 3DES read and write helpers. Load replaces the dictionary with the file
 * contents, or with an empty dictionary. The typed getters return a zero value for a missing key.
 * Set stores ints, floats and strings as they are and serializes every other value to a JSON
 * string, which Get<T> maps back. Nothing reaches disk until Save is called.
 */
using System;
using System.Collections.Generic;
using LitJson;
using MiniJSON;

public class LocalSaveData
{
    protected Dictionary<string, object> Data;
    protected string saveFilePath;

    public LocalSaveData(string filePath)
    {
        saveFilePath = filePath;
        Data = new Dictionary<string, object>();
    }

	public void Load()
	{
        char[] arrData = HERO.FileUtil.ReadFromJsonFileWith3DES(saveFilePath, false);
        // An empty or null read leaves the current dictionary as it is. A null result from
        // Deserialize is replaced with an empty dictionary by the next check.
        if (arrData != null && arrData.Length > 0)
            Data = (Dictionary<string, object>)Json.Deserialize(new string(arrData));
        if (Data == null)
            Data = new Dictionary<string, object>();
	}

	public void Save()
	{
        HERO.FileUtil.WriteToJsonFileWith3DES(Json.Serialize(Data).ToCharArray(), saveFilePath, false);
	}

    // data가져오기
    public int GetInt(string key)
    {
        // A missing key gives 0. A stored value goes through Convert, so a JSON double such as 3.7
        // becomes 4.
        if (Data.ContainsKey(key))
            return Convert.ToInt32(Data[key]);
        else
            return 0;
    }

    public float GetFloat(string key)
    {
        if (Data.ContainsKey(key))
            return Convert.ToSingle(Data[key]);        
        else
            return 0.0f;
    }

    public bool GetBool(string key)
    {
        if (Data.ContainsKey(key))
            return Convert.ToBoolean(Data[key]);
        else
            return false;
    }

    public string GetString(string key)
    {
        // This is a plain cast, so a stored value that is not a string throws
        // InvalidCastException.
        if (Data.ContainsKey(key))
            return (string)Data[key];
        else
            return null;
    }
  
    public T GetPrimitive<T>(string key) where T  : new()
    {
        if (Data.ContainsKey(key))
        {
            // Returns the value directly when it already has type T, and otherwise converts it,
            // for example a long from JSON to an int. A missing key gives new T().
            if (Data[key] is T)
                return (T)Data[key];
            return (T)Convert.ChangeType(Data[key], typeof(T));
        }

        return new T();
    }

    public T Get<T>(string key)
    {
        if (Data.ContainsKey(key))
            return JsonMapper.ToObject<T>((string)(Data[key]));

        return default(T);
    }

    // data 저장하기
    public void Set(string key, int data)
    {
        // Every Set overwrites any existing value for the key, and the change stays in memory
        // until Save.
        Data[key] = data;
    }

    public void Set(string key, string data)    
    {
        Data[key] = data;
    }

    public void Set(string key, float data)    
    {
        Data[key] = data;
    }
    
    /// <summary>
    /// Any value without its own overload, bool included, is stored as its JSON text. For example,
    /// true is stored as the string "true", which GetBool converts back to true.
    /// </summary>
    public void Set(string key, object data )    
    {
        Data[key] = Json.Serialize(data);
    }

	public void DeleteKey(string key)
	{
        if (!Data.ContainsKey(key))
            return;

        Data.Remove(key);
	}

}
