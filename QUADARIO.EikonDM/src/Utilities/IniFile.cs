/*
 * Reads a text file into an ordered list of sections, whose items are either key=value pairs or
 * lines kept verbatim, and writes the whole list back in the same order. The constructor parses
 * the file once, SetValue changes only the in-memory list, and Save rebuilds the entire file text.
 * Lines before the first header go into an unnamed section, which Save writes without a header.
 * Any exception during parsing sets a flag that makes Save refuse to write.
 */
using System;
using System.Collections.Generic;

using System.IO;


namespace QUADARIO.EikonDM.Utilities
{
	/// <summary>
	/// A line that is kept as text and written back unchanged.
	/// </summary>
	internal class IniItem
	{
		public String Content;
	}


	/// <summary>
	/// A line that split into exactly one key and one value; Save writes Key=Value and does not use
	/// Content.
	/// </summary>
	internal class IniPropertyItem : IniItem
	{
		public String Key;
		public String Value;
	}

	internal class IniSection
	{
		public string Name;

		public List<IniItem> Items;
	}

	internal class IniFile
	{
		private readonly string _path;
		private List<IniSection> _iniFileItemList;
		/// <summary>
		/// Set when parsing threw, so Save does not overwrite a file that was only partly read.
		/// </summary>
		private bool _readFailed;

		public IniFile(string path)
		{
			_path = path;
			Initialize(_path);
		}

		private void Initialize(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return;

			try
			{
				var fileContent = File.ReadAllLines(path);

				if (fileContent.Length <= 0)
					return;

				// Holds the lines before any header; its empty name stops Save from writing a
				// header for it.
				var iniPropertyItem = new IniSection {Name = string.Empty, Items = new List<IniItem>()};
				_iniFileItemList = new List<IniSection> {iniPropertyItem};

				foreach (var line in fileContent)
				{
					if (string.IsNullOrEmpty(line))
						continue;

					if (line.StartsWith("["))
					{
						var index = line.IndexOf(']');

						// "[]" gives index 1, so an empty header is kept as a plain line; "[ab]"
						// gives index 3 and the name "ab".
						if (index > 1)
						{
							var name = line.Substring(1, index - 1);

							if (!string.IsNullOrEmpty(name))
							{
								iniPropertyItem = new IniSection {Name = name, Items = new List<IniItem>()};
								_iniFileItemList.Add(iniPropertyItem);
								continue;
							}
						}
						iniPropertyItem.Items.Add(new IniItem {Content = line});
					}
					else if (!line.StartsWith(";"))
					{
						// "a=b" gives the key "a" and the value "b"; "a=b=c" gives three parts and
						// is kept as plain text. Keys and values are not trimmed.
						var items = line.Split('=');

						if (items.Length == 2)
						{
							iniPropertyItem.Items.Add(new IniPropertyItem
							                          	{
							                          		Content = line,
							                          		Key = items[0],
							                          		Value = items[1]
							                          	});

							continue;
						}
						iniPropertyItem.Items.Add(new IniItem {Content = line});
					}
					else
					{
						iniPropertyItem.Items.Add(new IniItem {Content = line});
					}
				}
			}
			catch (Exception)
			{
				_readFailed = true;
			}
		}

		public bool SetValue(string section, string key, string value)
		{
			if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
				return false;

			if (_iniFileItemList == null)
				_iniFileItemList = new List<IniSection>();

			// Section names must match exactly, including case; the first matching key is updated,
			// otherwise the pair is appended to the section, or a new section is added at the end.
			var iniPropertyItem = _iniFileItemList.Find(aSection => aSection.Name == section);

			if (iniPropertyItem != null)
			{
				foreach (var item in iniPropertyItem.Items)
				{
					var p = item as IniPropertyItem;

					if (p != null && p.Key == key)
					{
						p.Value = value;
						p.Content = p.Key + @"=" + p.Value;

						return true;
					}
				}

				iniPropertyItem.Items.Add(new IniPropertyItem {Key = key, Value = value, Content = key + @"=" + value});
			}
			else
			{
				iniPropertyItem = new IniSection {Name = section, Items = new List<IniItem>()};

				iniPropertyItem.Items.Add(new IniPropertyItem
				                          	{Key = key, Value = value, Content = string.Format("{0}={1}", key, value)});

				_iniFileItemList.Add(iniPropertyItem);
			}

			return true;
		}

		public bool Save()
		{
			if (string.IsNullOrEmpty(_path) || _readFailed)
				return false;

			try
			{
				if (!File.Exists(_path))
					File.Create(_path).Dispose();

				// The text is rebuilt from every section, so the whole file is replaced rather
				// than patched.
				var content = string.Empty;

				foreach (var iniSection in _iniFileItemList)
				{
					if (!string.IsNullOrEmpty(iniSection.Name))
						content += @"[" + iniSection.Name + @"]" + Environment.NewLine;

					foreach (var iniItem in iniSection.Items)
					{
						var iniPropertyItem = iniItem as IniPropertyItem;

						if (iniPropertyItem != null)
							content += iniPropertyItem.Key + @"=" + iniPropertyItem.Value + Environment.NewLine;
						else
							content += iniItem.Content + Environment.NewLine;
					}
				}

				// An empty result leaves the file untouched, apart from creating it empty if it
				// did not exist.
				if (string.IsNullOrEmpty(content))
					return false;

				File.WriteAllText(_path, content);
				
				return true;
			}
			catch (Exception)
			{
			}
			return false;
		}
	}
}
