// Stands in for the Unity engine's UnityEngine.PlayerPrefs: ints and strings by key, kept in a JSON file
// between runs. The file is PlayerPrefs.FilePath (default: $ALVORO_PREFS, else playerprefs.json in the current
// directory); it is read at first use and written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static string filePath = Environment.GetEnvironmentVariable("ALVORO_PREFS") is string env && env.Length > 0 ? env : "playerprefs.json";
		private static Dictionary<string, object> values;

		// Setting the path makes the next use read that file.
		public static string FilePath
		{
			get { return filePath; }
			set { filePath = value; values = null; }
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, object>();
					if (File.Exists(filePath))
					{
						using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(filePath)))
						{
							foreach (JsonProperty p in doc.RootElement.EnumerateObject())
							{
								// Each value is stored as {"int": n}, {"float": f} or {"string": s}.
								foreach (JsonProperty typed in p.Value.EnumerateObject())
								{
									switch (typed.Name)
									{
										case "int": values[p.Name] = typed.Value.GetInt32(); break;
										case "float": values[p.Name] = typed.Value.GetSingle(); break;
										default: values[p.Name] = typed.Value.GetString(); break;
									}
								}
							}
						}
					}
				}
				return values;
			}
		}

		internal static void Unload() { values = null; }

		private static void Write()
		{
			using (FileStream stream = File.Create(filePath))
			using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
			{
				w.WriteStartObject();
				foreach (KeyValuePair<string, object> p in values)
				{
					w.WriteStartObject(p.Key);
					if (p.Value is int)
					{
						w.WriteNumber("int", (int)p.Value);
					}
					else if (p.Value is float)
					{
						w.WriteNumber("float", (float)p.Value);
					}
					else
					{
						w.WriteString("string", (string)p.Value);
					}
					w.WriteEndObject();
				}
				w.WriteEndObject();
			}
		}

		private static void Set(string key, object value)
		{
			Values[key] = value;
			Write();
		}

		private static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				Write();
			}
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Write();
		}

		// Every change is already written.
		public static void Save() { }
	}
}
