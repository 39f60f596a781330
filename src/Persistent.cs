using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The saved game: PersistentItem entries in one file under Application.persistentDataPath, read
/// at first use and written at each Set.
/// </summary>
public static class Persistent
{
	/// <summary>
	/// A stage handler turns it off while a finished stage is replayed, so that a replay changes no
	/// progress; going back to the main menu turns it on again.
	/// </summary>
	public static bool SaveActive = true;

	private const string section = "game";
	private static List<PersistentItem> items;
	private static string itemsPath;

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "persistent.xml"); }
	}

	private static List<PersistentItem> Items
	{
		get
		{
			if (items == null || itemsPath != FilePath)
			{
				itemsPath = FilePath;
				items = new List<PersistentItem>();
				if (File.Exists(itemsPath))
				{
					using (FileStream stream = File.OpenRead(itemsPath))
					{
						items = (List<PersistentItem>)new XmlSerializer(typeof(List<PersistentItem>)).Deserialize(stream);
					}
				}
			}
			return items;
		}
	}

	/// <summary>
	/// The stored value, string.Empty where there is none.
	/// </summary>
	public static string Get(string key)
	{
		PersistentItem item = Items.Find(i => i.Key == key);
		return item == null ? string.Empty : item.Value;
	}

	public static void Set(string key, string value)
	{
		if (!SaveActive)
		{
			return;
		}
		PersistentItem item = Items.Find(i => i.Key == key);
		if (item == null)
		{
			item = new PersistentItem();
			item.Section = section;
			item.Key = key;
			items.Add(item);
		}
		item.Value = value;

		Directory.CreateDirectory(Application.persistentDataPath);
		using (FileStream stream = File.Create(itemsPath))
		{
			new XmlSerializer(typeof(List<PersistentItem>)).Serialize(stream, items);
		}
	}
}
