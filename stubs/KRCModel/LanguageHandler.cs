// Stand-in for the HMI's language handler (outside code): looks texts up in the plain text files
// <textFolder>/<Module>.<language>.txt, lines "Key=Text" ('#' lines and blank lines skipped).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BelneVel.KRCModel.Language
{
	public class LanguageHandler
	{
		#region Fields

		string textFolder;
		string currentLanguage = "en";
		/// <summary>
		/// Texts per "Module.language", read on first use; a missing file gives an empty table.
		/// </summary>
		Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();

		#endregion

		public LanguageHandler(string textFolder)
		{
			this.textFolder = textFolder;
		}

		public string CurrentLanguage
		{
			get { lock (tables) return currentLanguage; }
			set { lock (tables) currentLanguage = value; }
		}

		public string GetLanguageString(string module, string key, params string[] parameters)
		{
			return GetLanguageString(module, key, parameters, null);
		}

		/// <summary>
		/// dbParameters are keys of the same module; their texts follow the parameters, so with one
		/// parameter the first of them fills %2. An unknown key comes back unchanged.
		/// </summary>
		public string GetLanguageString(string module, string key, string[] parameters, string[] dbParameters)
		{
			string text = Lookup(module, key);
			if (text == null)
			{
				return key;
			}
			List<string> values = new List<string>();
			if (parameters != null)
			{
				values.AddRange(parameters);
			}
			if (dbParameters != null)
			{
				foreach (string dbKey in dbParameters)
				{
					values.Add(GetLanguageString(module, dbKey));
				}
			}
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				int n = i + 1 < text.Length && text[i] == '%' ? text[i + 1] - '0' : 0;
				if (n >= 1 && n <= 9 && n <= values.Count)
				{
					sb.Append(values[n - 1]);
					i++;
				}
				else
				{
					sb.Append(text[i]);
				}
			}
			return sb.ToString();
		}

		private string Lookup(string module, string key)
		{
			if (module == null || key == null)
			{
				return null;
			}
			Dictionary<string, string> table;
			lock (tables)
			{
				string name = module + "." + currentLanguage;
				if (!tables.TryGetValue(name, out table))
				{
					table = Read(Path.Combine(textFolder, name + ".txt"));
					tables[name] = table;
				}
			}
			string text;
			return table.TryGetValue(key, out text) ? text : null;
		}

		private static Dictionary<string, string> Read(string file)
		{
			Dictionary<string, string> table = new Dictionary<string, string>();
			if (!File.Exists(file))
			{
				return table;
			}
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				int eq = line.IndexOf('=');
				if (line.Trim().Length == 0 || line.StartsWith("#") || eq < 1)
				{
					continue;
				}
				table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\r\n");
			}
			return table;
		}
	}
}
