using System.Collections.Generic;
using System.IO;

namespace Ini {
	/// <summary>
	/// Settings file of [section] lines, each followed by its key=value lines. Every read takes the
	/// file as it is on disk, and every write saves it at once.
	/// </summary>
	public class IniFile {
		private string path;

		public IniFile(string path) {
			this.path = path;
		}
		/// <summary>
		/// Replaces the key's line, or adds it at the end of its section; a missing section is added
		/// at the end of the file.
		/// </summary>
		public void IniWriteValue(string section, string key, string value) {
			List<string> lines = readLines();
			int sectionEnd;
			int index = find(lines, section, key, out sectionEnd);
			if (index >= 0) {
				lines[index] = key + "=" + value;
			} else {
				if (sectionEnd < 0) {
					lines.Add("[" + section + "]");
					sectionEnd = lines.Count;
				}
				lines.Insert(sectionEnd, key + "=" + value);
			}
			File.WriteAllLines(path, lines);
		}
		public int readInt(string section, string key, int defaultValue) {
			int value;
			return int.TryParse(readValue(section, key), out value) ? value : defaultValue;
		}
		public bool readBoolean(string section, string key, bool defaultValue) {
			bool value;
			return bool.TryParse(readValue(section, key), out value) ? value : defaultValue;
		}
		/// <summary>
		/// The text after the key's "=", or null where the file, the section or the key is missing.
		/// </summary>
		private string readValue(string section, string key) {
			List<string> lines = readLines();
			int sectionEnd;
			int index = find(lines, section, key, out sectionEnd);
			return index >= 0 ? lines[index].Substring(lines[index].IndexOf('=') + 1) : null;
		}
		private List<string> readLines() {
			return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
		}
		/// <summary>
		/// The key's line in the section, or -1. sectionEnd is the line after the section's last
		/// key, or -1 where the section is missing.
		/// </summary>
		private static int find(List<string> lines, string section, string key, out int sectionEnd) {
			sectionEnd = -1;
			bool inSection = false;
			for (int i = 0; i < lines.Count; ++i) {
				string line = lines[i].Trim();
				if (line.StartsWith("[")) {
					inSection = line == "[" + section + "]";
					if (inSection) {
						sectionEnd = i + 1;
					}
				} else if (inSection && line.Length > 0) {
					if (line.StartsWith(key + "=")) {
						return i;
					}
					sectionEnd = i + 1;
				}
			}
			return -1;
		}
	}
}
