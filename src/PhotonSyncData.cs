using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using LitJson;

/// <summary>
/// 同期データの基底: 短いキーごとの値と、前回の差分送信から変わったキーを持つ
/// </summary>
public class PhotonSyncData
{
	Dictionary<string, object> m_data = new Dictionary<string, object>();
	HashSet<string> m_updateKeys = new HashSet<string>();

	// 値が変わった(または初めて入った)キーだけを更新済みにする
	protected void SetData( string key, object value )
	{
		object old;
		// object.Equals also compares the boxed type, so 1 as int then 1 as long counts as a
		// change.
		if( m_data.TryGetValue( key, out old ) && object.Equals( old, value ) )
		{
			return;
		}

		m_data[ key ] = value;
		m_updateKeys.Add( key );
	}

	protected int GetInt( string key )
	{
		object value = GetValue( key );
		// A missing or null value reads as 0. Floats round to the nearest even number, so 2.5
		// gives 2 and 3.5 gives 4.
		return value == null ? 0 : Convert.ToInt32( value, CultureInfo.InvariantCulture );
	}

	protected float GetFloat( string key )
	{
		object value = GetValue( key );
		return value == null ? 0f : Convert.ToSingle( value, CultureInfo.InvariantCulture );
	}

	protected bool GetBool( string key )
	{
		object value = GetValue( key );
		// Accepts bools, nonzero numbers as true, and the strings True or False. Other strings
		// throw.
		return value == null ? false : Convert.ToBoolean( value, CultureInfo.InvariantCulture );
	}

	protected string GetString( string key )
	{
		object value = GetValue( key );
		// Non-string values use ToString with the current culture, unlike the getters above.
		return value == null ? null : value.ToString();
	}

	protected Vector3 GetVector3( string key )
	{
		object value = GetValue( key );
		// Only a stored Vector3 is returned. UpdateFromJson never produces one, so received values
		// read as zero.
		return value is Vector3 ? (Vector3)value : Vector3.zero;
	}

	protected Quaternion GetQuaternion( string key )
	{
		object value = GetValue( key );
		// As with Vector3, values that come through JSON read as identity.
		return value is Quaternion ? (Quaternion)value : Quaternion.identity;
	}

	object GetValue( string key )
	{
		object value;
		m_data.TryGetValue( key, out value );
		return value;
	}

	/// <summary>
	/// 前回の差分送信から変わった値があるか
	/// </summary>
	public virtual bool IsUpdateSyncData()
	{
		return m_updateKeys.Count > 0;
	}

	/// <summary>
	/// isUpdate なら変わった値だけを返して更新フラグを消す。そうでなければ全ての値を返す(フラグはそのまま)
	/// </summary>
	public virtual Dictionary<string, object> ToDictionary( bool isUpdate = false )
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();

		foreach( KeyValuePair<string, object> obj in m_data )
		{
			if( isUpdate && !m_updateKeys.Contains( obj.Key ) )
			{
				continue;
			}

			dic[ obj.Key ] = obj.Value;
		}

		if( isUpdate )
		{
			m_updateKeys.Clear();
		}

		return dic;
	}

	/// <summary>
	/// 受け取った値を反映する。受け取った値は送り返さないので更新フラグは立てない
	/// </summary>
	public virtual void UpdateFromDictionary( Dictionary<string, object> obj )
	{
		foreach( KeyValuePair<string, object> pair in obj )
		{
			m_data[ pair.Key ] = pair.Value;
			// A pending local change to the same key is dropped, so the received value wins and is
			// not sent back.
			m_updateKeys.Remove( pair.Key );
		}
	}

	public string ToJson( bool isUpdate = false )
	{
		JsonWriter writer = new JsonWriter();

		writer.WriteObjectStart();
		foreach( KeyValuePair<string, object> obj in ToDictionary( isUpdate ) )
		{
			writer.WritePropertyName( obj.Key );

			object value = obj.Value;
			// null is written as JSON null.
			if( value == null )				{ writer.Write( (string)null ); }
			else if( value is bool )		{ writer.Write( (bool)value ); }
			else if( value is int )			{ writer.Write( (int)value ); }
			else if( value is long )		{ writer.Write( (long)value ); }
			else if( value is float )		{ writer.Write( double.Parse( ( (float)value ).ToString( "R", CultureInfo.InvariantCulture ), CultureInfo.InvariantCulture ) ); }
			else if( value is double )		{ writer.Write( (double)value ); }
			else							{ writer.Write( Convert.ToString( value, CultureInfo.InvariantCulture ) ); }
		}
		writer.WriteObjectEnd();

		return writer.ToString();
	}

	public void UpdateFromJson( string json )
	{
		Dictionary<string, object> obj = new Dictionary<string, object>();

		JsonData data = JsonMapper.ToObject( json );
		// The top level of the JSON must be an object.
		foreach( DictionaryEntry entry in (IDictionary)data )
		{
			JsonData value = entry.Value as JsonData;

			if( value == null )				{ obj[ (string)entry.Key ] = null; }
			else if( value.IsString )		{ obj[ (string)entry.Key ] = (string)value; }
			else if( value.IsBoolean )		{ obj[ (string)entry.Key ] = (bool)value; }
			else if( value.IsInt )			{ obj[ (string)entry.Key ] = (int)value; }
			else if( value.IsLong )			{ obj[ (string)entry.Key ] = (long)value; }
			else if( value.IsDouble )		{ obj[ (string)entry.Key ] = (float)(double)value; }
			else							{ obj[ (string)entry.Key ] = value.ToJson(); }
		}

		UpdateFromDictionary( obj );
	}
}
