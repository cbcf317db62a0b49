using System;
using System.Windows;
using Garsatra.AppSettings;
using Garsatra.Files;
using Garsatra.Language;
using Garsatra.Native;
using Garsatra.Screenshot.Crop;
using Xunit;

namespace Garsatra.Tests
{
	public class ScreenshotTests
	{
		static ScreenshotTests() { Sandbox.Init(); }

		[Fact]
		public void FileNameComesFromTheTemplateWithTheWindowTitleAndTheShotsMoment()
		{
			string template = SettingsManager.Instance.NameTemplate;
			SettingsManager.Instance.NameTemplate = "%W %Y-%m-%d %H.%M.%S";
			try
			{
				DateTime moment = new DateTime(2024, 3, 7, 9, 5, 2);

				FileTitle title = NameFormatter.FormatFileName("Report: Q1/Q2 <draft>?", "Desktop", moment);
				Assert.Equal("Report: Q1/Q2 <draft>? 2024-03-07 09.05.02", title.Name);
				Assert.Equal(moment, title.Date);
				// What the savers get: no character that a file name cannot hold.
				string fileName = title.ToFileName();
				Assert.StartsWith("Report_ Q1_Q2 ", fileName);
				Assert.Equal(-1, fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()));

				// A blank foreground title gives way to the centre window's, and both to the default name.
				Assert.Equal("Editor 2024-03-07 09.05.02", NameFormatter.FormatFileName("  ", "Editor", moment).Name);
				Assert.Equal(LanguageManager.Instance.Image_DefaultName + " 2024-03-07 09.05.02", NameFormatter.FormatFileName(null, "", moment).Name);
			}
			finally
			{
				SettingsManager.Instance.NameTemplate = template;
			}
		}

		[Fact]
		public void SelectedAreaHoldsBothCornersWhicheverWayItWasDragged()
		{
			CropResult dragged = new CropResult { type = CropResultType.Area, position = new Point(160, 130), secondPosition = new Point(100, 100) };
			Assert.Equal(new System.Drawing.Rectangle(100, 100, 61, 31), dragged.ToPixelArea());

			// On a screen left of the primary one the pixels are negative.
			CropResult left = new CropResult { type = CropResultType.Area, position = new Point(-1920, 40), secondPosition = new Point(-1800, 100) };
			Assert.Equal(new System.Drawing.Rectangle(-1920, 40, 121, 61), left.ToPixelArea());

			CropResult onePixel = new CropResult { type = CropResultType.Area, position = new Point(7, 9), secondPosition = new Point(7, 9) };
			Assert.Equal(new System.Drawing.Rectangle(7, 9, 1, 1), onePixel.ToPixelArea());

			Assert.Equal(CropResultType.NoPicture, CropResult.EmptyResult.type);
		}
	}
}
