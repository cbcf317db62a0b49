using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using Garsatra.Native;
using Xunit;

namespace Garsatra.Tests
{
	/// The editor window itself is WPF and its actions pass through MainCommand, whose main window
	/// does not load under Mono; what loads is the library's resources, where the editor finds its
	/// images by pack URI (a missing one stops the zoom button, the title box or a shape's handles).
	public class EditorWindowTests
	{
		static EditorWindowTests() { Sandbox.Init(); }

		[Fact]
		public void TheImagesTheEditorNamesArePicturesAtTheirPackPaths()
		{
			var names = new List<string> { "Buttons/Images/Generic/btnEditor_border", "Images/markerActive",
				"Buttons/Images/Specific/gear", "Buttons/Images/Specific/gearHover" };
			foreach (string side in new[] { "Left", "Center", "Right" })
			{
				string lower = side.ToLowerInvariant();
				names.AddRange(new[] { "btnEditor_" + lower, "btnEditor_" + lower + "Hovered", "btnEditor_" + lower + "Pressed",
					"btnTop" + side, "btnTopHover" + side, "btnUpload" + side, "btnUploadHover" + side,
					"Blue_" + side + "_Stroke", "Top_" + side + "_Stroke", "Bottom_" + side + "_Stroke" }.Select(n => "Buttons/Images/Generic/" + n));
				names.Add("Images/inputName" + side);
			}
			foreach (string zoom in new[] { "Normal", "Plus", "Minus" })
				names.Add("Buttons/Images/Specific/zoom" + zoom);
			foreach (string button in new[] { "Window", "Min", "Max", "Close" })
			{
				names.Add("Buttons/Images/Windows/btn" + button + "Normal");
				names.Add("Buttons/Images/Windows/btn" + button + "Active");
			}

			var resources = new Dictionary<string, byte[]>();
			using (Stream stream = typeof(UploadInfo).Assembly.GetManifestResourceStream("Privitix.g.resources"))
			using (var reader = new ResourceReader(stream))
			{
				foreach (DictionaryEntry entry in reader)
				{
					var data = entry.Value as Stream;
					if (data != null)
					{
						var copy = new MemoryStream();
						data.CopyTo(copy);
						resources[(string)entry.Key] = copy.ToArray();
					}
				}
			}

			var paths = names.Select(n => "editor/view/" + n + ".png").ToList();
			paths.AddRange(new[] { "resources/panelmoveleft.png", "resources/panelmovecenter.png", "resources/panelmoveright.png", "resources/iconmove.png" });
			foreach (string path in paths)
			{
				byte[] png;
				Assert.True(resources.TryGetValue(path.ToLowerInvariant(), out png), path);
				using (var picture = new System.Drawing.Bitmap(new MemoryStream(png)))
					Assert.True(picture.Width > 0, path);
			}
		}
	}
}
