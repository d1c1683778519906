/*
 * Converts loosely typed data into typed values: comma-separated strings into arrays,
 * Hashtableable objects to and from ArrayLists of Hashtables, and boxed numbers, bools, strings
 * and enum names into ref outputs. Each get method writes the output and returns true only when
 * the boxed type matches; otherwise the output keeps its prior value, so callers can preset a
 * default.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public static class SerializationHelpers
{
	/// <summary>
	/// Splits on commas only, with no trimming. For int T each piece is parsed as an int, or else
	/// as a double truncated toward zero ("3.7" gives 3), and pieces that parse as neither are
	/// dropped; for every other T each piece is kept as a string.
	/// </summary>
	public static T[] GetItemDataArrayFromString<T>(string inputData)
	{
		List<object> itemList = new List<object>();
		string[] items = inputData.Split(',');
		foreach(string item in items)
		{
			if(typeof(T) == typeof(int))
			{
				int i=0;
				if(int.TryParse(item, out i))
				{
					itemList.Add(i);
				}
				else
				{
					double d=0;
					if(double.TryParse(item, out d))
					{
						itemList.Add((int)d);
					}
				}
				
			}else if(item.GetType() == typeof(string))
			{
				itemList.Add(item);
			}
		}
		
		List<T> returnList = new List<T>();
		foreach(object item in itemList)
		{
			returnList.Add((T)item);
		}
		
		return returnList.ToArray();
	}
	
	
	/// <summary>
	/// Calls Serialize on each element in array order and collects whatever it returns.
	/// </summary>
	public static ArrayList ToList(Hashtableable[] xs)
	{
		ArrayList hashList = new ArrayList();
		foreach(Hashtableable x in xs)
		{
			hashList.Add(x.Serialize());
		}
		
		return hashList;
	}
	
	/// <summary>
	/// Returns false and leaves ts untouched unless o is exactly an ArrayList. With defaultValues,
	/// ts becomes that same array and is filled in place; otherwise a new array sized to the list
	/// is made. Only the first min(ts.Length, list count) slots are deserialized, a null slot gets
	/// a new T first, and each list element must be a Hashtable.
	/// </summary>
	public static bool DeserializeList<T>(object o, T[] defaultValues, ref T[] ts)
	where T : Hashtableable, new()
	{
		if(o == null || o.GetType() != typeof(ArrayList))
		{
			return false;
		}
		
		ArrayList hashList = (ArrayList)o;
		if(defaultValues == null)
		{
			ts = new T[hashList.Count];
		}
		else
		{
			ts = defaultValues;
		}
		
		
		for(int i=0; i<ts.Length; i++)
		{
			if(i < ts.Length && i < hashList.Count)
			{
				if(ts[i] == null)
				{
					ts[i] = (T)new T();
				}
				
				ref T tempRef = ref ts[i];
				tempRef.Deserialize((Hashtable)hashList[i]);
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Casting truncates toward zero, so 2.9 gives 2 and -2.9 gives -2; other types, such as long
	/// or string, return false.
	/// </summary>
	public static bool getInt(object o, ref int output)
	{
		if(o != null)
		{
			if(o.GetType() == typeof(double))
			{
				output = (int)(double)o;
				return true;
			}else if(o.GetType() == typeof(int))
			{
				output = (int)o;
				return true;
			}else if(o.GetType() == typeof(float))
			{
				output = (int)(float)o;
				return true;
			}
		}
		return false;
	}
	
	public static bool getFloat(object o, ref float output)
	{
		if(o != null)
		{
			if(o.GetType() == typeof(double))
			{
				output = (float)(double)o;
				return true;
			}else if(o.GetType() == typeof(int))
			{
				output = (int)o;
				return true;
			}else if(o.GetType() == typeof(float))
			{
				output = (float)o;
				return true;
			}
		}
		return false;
	}
	
	public static bool getBool(object o, ref bool output)
	{
		if(o != null && o.GetType() == typeof(bool))
		{
			output = (bool)o;
			return true;
		}
		
		return false;
	}
	
	public static bool getString(object o, ref string output)
	{
		if(o != null && o.GetType() == typeof(string))
		{
			output = (string)o;
			return true;
		}
		
		return false;
	}
	
	
	
	/// <summary>
	/// Returns true for any string, whatever value EnumUtility produces, so a true result does not
	/// mean the name matched.
	/// </summary>
	public static bool getEnum<T>(object o, ref T output, T defaultValue)
	{
		if(o != null && o.GetType() == typeof(string))
		{
			output = EnumUtility.GetEnumValue<T>((string)o, defaultValue);
			return true;
		}
		
		return false;
	}
}
