using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

// Attribute: specifies for which fields tweaks will be applied when snapshotting or applying
[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class TweakableAttribute : Attribute
{
	public TweakableAttribute() { }
}

// Tweakable class
public class Tweakable
{
	// Registered fields for tweaking based on type
	private static Dictionary<Type, List<string>> _registeredTweakables = new Dictionary<Type, List<string>>();

	// Register
	public static void Register(Type type, List<string> tweakables)
	{
		List<string> registeredTweakables;
		if (_registeredTweakables.TryGetValue(type, out registeredTweakables))
		{
			// Add any new tweakables to the dictionary
			foreach (string tweakable in tweakables)
			{
				if (!registeredTweakables.Contains(tweakable))
				{
					registeredTweakables.Add(tweakable);
				}
			}
			
		}
		else
		{
			// The caller's list is stored itself, not copied, so later additions through either
			// overload also appear in that list.
			_registeredTweakables.Add(type, tweakables);
		}
	}

    public static bool IsPropertyOrField(Type type, string tweakable)
    {
        return true;
    }

	/// <summary>
	/// Adds a single name and creates the type's list on first use; registering the same name twice
	/// still leaves one entry.
	/// </summary>
	public static void Register(Type type, string tweakable)
	{
		List<string> registeredTweakables;
		if (_registeredTweakables.TryGetValue(type, out registeredTweakables))
		{
			if (!registeredTweakables.Contains(tweakable))
			{
				registeredTweakables.Add(tweakable);
			}
		}
		else
		{
			registeredTweakables = new List<string>();
			registeredTweakables.Add(tweakable);
			_registeredTweakables.Add(type, registeredTweakables);
		}
	}

	public static void Unregister(Type type)
	{
		_registeredTweakables.Remove(type);
	}

	private static bool IsRegistered(Type type, string tweakable)
	{
		List<string> tweakables;
		// Registration is looked up for the level of the hierarchy being walked, so a name
		// registered for a base type matches only while walking that base.
		return _registeredTweakables.TryGetValue(type, out tweakables) && tweakables.Contains(tweakable);
	}

	// Internal serialize functions
	private static JSONNode ToJSONNode(object obj)
	{
		JSONNode jNode;

		// The order of these checks decides the JSON form. A null member value is written as JSON
		// null and an enum as its name; any other type, including structs, is written as an object
		// of its tweakable members.
		if (obj == null)
		{
			jNode = null;
		}
		else if (obj is bool)
		{
			jNode = new JSONData((bool) obj);
		}
		else if (obj is int)
		{
			jNode = new JSONData((int) obj);
		}
		else if (obj is float)
		{
			jNode = new JSONData((float) obj);
		}
		else if (obj is double)
		{
			jNode = new JSONData((double) obj);
		}
		else if (obj is string)
		{
			jNode = new JSONData((string) obj);
		}
		else if (obj is Enum)
		{
			jNode = new JSONData(obj.ToString());
		}
		else if (obj is Array)
		{
			JSONArray jArray = new JSONArray();
			foreach (object element in (Array) obj)
			{
				jArray.Add(ToJSONNode(element));
			}
			jNode = jArray;
		}
		else
		{
			jNode = ToJSONClass(obj);
		}

		return jNode;
	}
	
	private static JSONClass ToJSONClass(object obj)
	{
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy; 
		JSONClass jClass = new JSONClass();
		// Walks from the runtime type up through every base type to object.
		for (Type type = obj.GetType(); type != null; type = type.BaseType)
		{
			foreach (PropertyInfo prop in type.GetProperties(flags))
			{
				// The attribute is checked without inheritance, and a name added with Register
				// counts the same as the attribute.
				if (prop.IsDefined(typeof(TweakableAttribute), false) || IsRegistered(type, prop.Name))
				{
					JSONNode jNode = ToJSONNode(prop.GetValue(obj, null));
					jClass.Add(prop.Name, jNode);
				}
			}
			foreach (FieldInfo field in type.GetFields(flags))
			{
				if (field.IsDefined(typeof(TweakableAttribute), false) || IsRegistered(type, field.Name))
				{
					JSONNode jNode = ToJSONNode(field.GetValue(obj));
					jClass.Add(field.Name, jNode);
				}
			}
		}
		return jClass;
	}

	// Snapshot
	public static string Snapshot(object obj)
	{
		// A null object gives an empty string, not JSON null.
		string jsonStr = string.Empty;
		if (obj != null)
		{
			JSONNode jNode = ToJSONNode(obj);
			jsonStr = jNode.ToString();
		}
		return jsonStr;
	}
	
	// Internal deserialize functions
	private static void FromJSONNode(JSONNode jNode, ref object obj)
	{
		// The current value's runtime type picks the conversion; a null current value takes the
		// value as a string.
		if (jNode is JSONData)
		{
			// Primitive type
			if      (obj is bool)   obj = jNode.AsBool;
			else if (obj is int)    obj = jNode.AsInt;
			else if (obj is float)  obj = jNode.AsFloat;
			else if (obj is double) obj = jNode.AsDouble;
			else if (obj is string || obj == null) obj = jNode.Value;
			else if (obj is Enum)   obj = Enum.Parse(obj.GetType(), jNode.Value);
			else                    Debug.LogError("Failed to assign tweakable of base type");
		}
		else if (jNode is JSONArray)
		{
			if (obj is Array)
			{
				JSONArray jArray = jNode.AsArray;
				Type type = obj.GetType().GetElementType();
				// The array is replaced rather than filled in place, and its length comes from the
				// JSON: three JSON elements against a five-element field leave three.
				Array copy = Array.CreateInstance(type, jArray.Count);
				obj = copy;
				for (int i = 0; i < jArray.Count; ++i)
				{
					// The default instance gives the recursive call a runtime type to convert
					// into, so element types need a public parameterless constructor; strings
					// start as null and take the value as a string.
					object El = type == typeof(string) ? null : Activator.CreateInstance(type);
					FromJSONNode(jArray[i], ref El);
					copy.SetValue(El, i);
				}
			}
			else
			{
				Debug.LogError("Failed to assign tweakable of array type");
			}
		}
		else if (jNode is JSONClass)
		{
			JSONClass jClass = jNode as JSONClass;
			// Members are merged into the existing object rather than into a new one.
			FromJSONClass(jClass, ref obj);
		}
	}
	
	private static void FromJSONClass(JSONClass jClass, ref object obj)
	{
		BindingFlags flags = BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		for (Type type = obj.GetType(); type != null; type = type.BaseType)
		{
			foreach (PropertyInfo prop in type.GetProperties(flags))
			{
				if (prop.IsDefined(typeof(TweakableAttribute), false) || IsRegistered(type, prop.Name))
				{
					object temp = prop.GetValue(obj, null);
					// A key absent from the JSON matches none of the node kinds above, so the
					// member keeps its current value.
					FromJSONNode(jClass[prop.Name], ref temp);
					prop.SetValue(obj, temp, null);
				}
			}
			foreach (FieldInfo field in type.GetFields(flags))
			{
				if (field.IsDefined(typeof(TweakableAttribute), false) || IsRegistered(type, field.Name))
				{
					object temp = field.GetValue(obj);
					FromJSONNode(jClass[field.Name], ref temp);
					field.SetValue(obj, temp);
				}
			}
		}
	}
	
	// Apply
	public static void Apply(string jStr, object obj)
	{
		if (obj != null)
		{
			// The top-level JSON shape must match obj. A JSON object is applied member by member
			// onto obj.
			JSONNode jNode = JSON.Parse(jStr);
			FromJSONNode(jNode, ref obj);
		}
	}
}
