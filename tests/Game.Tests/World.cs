using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start of the program for each test: the frame loop reset, every static field of the
/// game's assembly (game classes and stand-ins alike) back to its first value, as in a new process,
/// and a new persistent data folder.
/// </summary>
public static class World
{
	static readonly List<(FieldInfo field, object value)> initial = Snapshot();

	static List<(FieldInfo, object)> Snapshot()
	{
		var list = new List<(FieldInfo, object)>();
		foreach (Type type in typeof(Economy).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
		{
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!field.IsLiteral && (!field.IsInitOnly || field.GetValue(null) is IList || field.GetValue(null) is IDictionary))
					list.Add((field, Copy(field.GetValue(null))));
			}
		}
		return list;
	}

	static object Copy(object value)
	{
		if (value == null || value is string || value is Delegate || value.GetType().IsValueType || value is UnityEngine.Object)
			return value;
		if (value is Array array)
			return array.Clone();
		if (value is IDictionary dictionary)
		{
			IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
			foreach (DictionaryEntry entry in dictionary)
				copy[entry.Key] = entry.Value;
			return copy;
		}
		if (value is IList list)
		{
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in list)
				copy.Add(item);
			return copy;
		}
		return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
	}

	/// <summary>A new process on a new device: returns its persistent data folder.</summary>
	public static string Fresh()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Restart(folder);
		return folder;
	}

	/// <summary>A new process on the same device (the data folder is kept).</summary>
	public static void Restart(string folder)
	{
		Host.Reset();
		foreach (var (field, value) in initial)
		{
			if (!field.IsInitOnly)
				field.SetValue(null, Copy(value));
			else if (field.GetValue(null) is Array array)
				Array.Copy((Array)value, array, array.Length);
			else if (field.GetValue(null) is IList list)
			{
				list.Clear();
				foreach (object item in (IList)value)
					list.Add(item);
			}
			else if (field.GetValue(null) is IDictionary dictionary)
			{
				dictionary.Clear();
				foreach (DictionaryEntry entry in (IDictionary)value)
					dictionary[entry.Key] = entry.Value;
			}
		}
		Application.persistentDataPath = folder;
		GameAnalyticsSDK.GameAnalytics.RegisterSettingsPrefab();
	}

	/// <summary>Runs steps with the device set to the named language, then sets the one before back.</summary>
	public static void InLanguage(string name, Action steps)
	{
		CultureInfo language = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo(name);
		try
		{
			steps();
		}
		finally
		{
			CultureInfo.CurrentCulture = language;
		}
	}

	public static T Private<T>(object target, string name)
	{
		Type type = target as Type ?? target.GetType();
		for (; type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null)
				return (T)field.GetValue(target is Type ? null : target);
		}
		throw new MissingFieldException(name);
	}
}
