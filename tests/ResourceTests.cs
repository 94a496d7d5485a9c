/*
 * Checks the program's resource texts. One test collects every quoted FD_TXT_…_number key in the
 * .cs files under the nearest src folder above the test output, adds one encoding key per
 * supported code page, and asserts each resolves to non-empty text. The other checks the window
 * title, first menu, every nested menu text and the icon. Both run through Ui.Run on a shown
 * FormFDT.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FormatDefinition.Data;
using Xunit;

namespace FormatDefinition.Tests
{
	public class ResourceTests
	{
		static string SourceFolder()
		{
			DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (!Directory.Exists(Path.Combine(dir.FullName, "src")))
				dir = dir.Parent;
			return Path.Combine(dir.FullName, "src");
		}

		[Fact]
		public void EveryKeyTheSourcesAskForHasAText()
		{
			Ui.Run(fdt =>
			{
				List<string> keys = new List<string>();
				foreach (string file in Directory.GetFiles(SourceFolder(), "*.cs", SearchOption.AllDirectories))
					foreach (Match m in Regex.Matches(File.ReadAllText(file), "\"(FD_TXT_\\w+_\\d+)\""))
						keys.Add(m.Groups[1].Value);
				foreach (int cp in EncodingUtil.SupportedEncodingList)
					keys.Add("FD_TXT_ENCODING_" + cp + "_60");
				// Without this floor, a wrong folder or pattern would find no keys and the loop
				// would pass with nothing checked.
				Assert.True(keys.Count > 180);
				foreach (string key in keys)
					Assert.False(string.IsNullOrEmpty(fdt.FDResourceManager.GetString(key)), key);
			});
		}

		/// <summary>
		/// Recurses through each item's MenuItems, so submenus at any depth are checked.
		/// </summary>
		static void AssertTexts(Menu.MenuItemCollection items)
		{
			foreach (MenuItem mi in items)
			{
				Assert.False(string.IsNullOrEmpty(mi.Text));
				AssertTexts(mi.MenuItems);
			}
		}

		[Fact]
		public void WindowBuildsWithLocalizedMenus()
		{
			Ui.Run(fdt =>
			{
				Assert.Equal("Format Definition", fdt.Text);
				Assert.Equal("&File", fdt.Menu.MenuItems[0].Text);
				AssertTexts(fdt.Menu.MenuItems);
				Assert.NotNull(fdt.Icon);
			});
		}
	}
}
