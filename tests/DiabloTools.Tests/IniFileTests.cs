/*
 * Checks IniFile reads and writes against a temporary file, including defaults, replacement,
 * insertion within a section and the exact line layout written.
 */
using Ini;
using System.IO;
using Xunit;

namespace DiabloTools.Tests {
	public class IniFileTests {
		/// <summary>
		/// Each test gets its own empty temporary file.
		/// </summary>
		private readonly string path = Path.GetTempFileName();

		[Fact]
		public void missingKeysAndBadValuesGiveTheDefault() {
			File.WriteAllLines(path, new[] { "[A]", "Number=abc", "Flag=yes" });
			IniFile file = new IniFile(path);
			Assert.Equal(7, file.readInt("A", "Missing", 7));
			// "abc" does not parse as an int, so the default 7 comes back.
			Assert.Equal(7, file.readInt("A", "Number", 7));
			// bool.TryParse rejects "yes", so the default true is returned.
			Assert.True(file.readBoolean("A", "Flag", true));
			Assert.Equal(7, file.readInt("B", "Number", 7));
		}
		[Fact]
		public void writtenValuesAreReadBackByANewIniFileWithSectionsKeptApart() {
			IniFile file = new IniFile(path);
			file.IniWriteValue("A", "Key", "1");
			file.IniWriteValue("B", "Key", "True");
			// The existing Key line in [A] is replaced, not added again.
			file.IniWriteValue("A", "Key", "2");
			// The new key goes after A's last key and before [B], as the final line check shows.
			file.IniWriteValue("A", "Other", "False");
			IniFile again = new IniFile(path);
			Assert.Equal(2, again.readInt("A", "Key", 0));
			Assert.True(again.readBoolean("B", "Key", false));
			Assert.False(again.readBoolean("A", "Other", true));
			Assert.Equal(0, again.readInt("B", "Other", 0));
			Assert.Equal(new[] { "[A]", "Key=2", "Other=False", "[B]", "Key=True" }, File.ReadAllLines(path));
		}
	}
}
