using UnityEngine;
using System;
using System.Reflection;
using System.Text.Json;
using PriveLio.Diagnostics;

public static class Director
{
	/// <summary>
	/// Logs each public object field (or array of objects) of the component that is not set.
	/// </summary>
	public static void			InspectPublicField(Component component)
	{
		foreach(FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
			if(!typeof(UnityEngine.Object).IsAssignableFrom(type))
				continue;

			object value = field.GetValue(component);
			if(value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
				Debugger.LogError(string.Format("{0}.{1} is not set.", component.GetType().Name, field.Name));
		}
	}

	public static void			LinkToHelp()
	{
		// The address is a setting shipped in Resources/Settings.json.
		using(JsonDocument doc = JsonDocument.Parse(Resources.Load<TextAsset>("Settings").text))
			Application.OpenURL(doc.RootElement.GetProperty("helpUrl").GetString());
	}
}
