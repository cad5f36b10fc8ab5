using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Classes.Core.Storage
{
	/// <summary>
	/// Entry point of the saved game data.
	/// </summary>
	public static class GameDatabaseController
	{
		private const string FileName = "GameDatabase.json";
		private const string VirtualCurrencyAmountKey = "VirtualCurrencyAmount";

		private static GameDatabase database;

		/// <summary>
		/// Loaded from Application.persistentDataPath on first use, and again whenever that path changes.
		/// </summary>
		public static GameDatabase Database
		{
			get
			{
				string folder = Application.persistentDataPath;
				if (database == null || database.Folder != folder)
					database = new GameDatabase(folder, FileName);
				return database;
			}
		}

		public static int VirtualCurrencyAmount
		{
			get { return Database.GetInt(VirtualCurrencyAmountKey); }
			set { Database.SetInt(VirtualCurrencyAmountKey, value); }
		}
	}

	/// <summary>
	/// Key-value store kept in one JSON file, written on every change. Missing keys read as 0, false
	/// or null. Values are stored as invariant-culture text.
	/// </summary>
	public class GameDatabase
	{
		internal string Folder { get; }

		private readonly string path;
		private readonly SortedDictionary<string, string> values = new SortedDictionary<string, string>(StringComparer.Ordinal);

		internal GameDatabase(string folder, string fileName)
		{
			Folder = folder;
			if (string.IsNullOrEmpty(folder))
				return;

			path = Path.Combine(folder, fileName);
			if (!File.Exists(path))
				return;

			try
			{
				var loaded = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
				if (loaded != null)
				{
					foreach (var pair in loaded)
						values[pair.Key] = pair.Value;
				}
			}
			catch (Exception e) when (e is JsonException || e is IOException)
			{
				Debug.LogWarning("Game database could not be read, starting empty: " + e.Message);
			}
		}

		public bool ContainsKey(string key)
		{
			return values.ContainsKey(key);
		}

		public bool GetBool(string key)
		{
			return GetString(key) == "true";
		}

		public void SetBool(string key, bool value)
		{
			SetString(key, value ? "true" : "false");
		}

		public int GetInt(string key)
		{
			int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
			return value;
		}

		public void SetInt(string key, int value)
		{
			SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public string GetString(string key)
		{
			return values.TryGetValue(key, out string value) ? value : null;
		}

		public void SetString(string key, string value)
		{
			values[key] = value;
			Save();
		}

		public DateTime? GetDate(string key)
		{
			string text = GetString(key);
			if (text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime date))
				return date;
			return null;
		}

		public void SetDate(string key, DateTime value)
		{
			SetString(key, value.ToString("o", CultureInfo.InvariantCulture));
		}

		public void RemoveKey(string key)
		{
			if (values.Remove(key))
				Save();
		}

		/// <summary>
		/// Marks the key as present (read back with ContainsKey or GetBool).
		/// </summary>
		public void AddFlag(string key)
		{
			SetBool(key, true);
		}

		private void Save()
		{
			if (path == null)
				return;

			Directory.CreateDirectory(Folder);
			// Written beside the file and then moved over it, so an interrupted save keeps the old data.
			string temporaryPath = path + ".tmp";
			File.WriteAllText(temporaryPath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
			File.Move(temporaryPath, path, true);
		}
	}
}
