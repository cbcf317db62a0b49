using System;
using Garsatra.AppSettings;
using Garsatra.Files;
using Garsatra.Language;
using Garsatra.New.TemplateGenerator;

namespace Garsatra.Native
{
	/// <summary>
	/// Names pictures: a new shot is titled after a window, and its file name is the name template
	/// of the settings (NameTemplate) filled by the template generator with that title and the
	/// moment of the shot.
	/// </summary>
	public static class NameFormatter
	{
		/// <summary>
		/// The title is the foreground window's, or the centre window's when that one is blank, or
		/// the default picture name when both are.
		/// </summary>
		public static FileTitle FormatFileName(string foregroundTitle, string centerTitle)
		{
			string windowTitle = !string.IsNullOrWhiteSpace(foregroundTitle) ? foregroundTitle
				: !string.IsNullOrWhiteSpace(centerTitle) ? centerTitle : LanguageManager.Instance.Image_DefaultName;
			return new FileTitle(windowTitle, DateTime.Now);
		}

		/// <summary>
		/// The name template filled with the title (%W) and the date.
		/// </summary>
		public static string FileName(string title, DateTime date)
		{
			NameGenerator generator = new NameGenerator(new ScreenshotInfo(title));
			generator.DateTimeProvider = new FixedDateTimeProvider(date);
			return generator.CreateName(SettingsManager.Instance.NameTemplate);
		}

		/// <summary>
		/// Gives every part of the name from one moment, the one that the title carries.
		/// </summary>
		private class FixedDateTimeProvider : IDateTimeProvider
		{
			private readonly DateTime date;

			public FixedDateTimeProvider(DateTime theDate)
			{
				date = theDate;
			}

			public ushort Year { get { return (ushort)date.Year; } }
			public byte Month { get { return (byte)date.Month; } }
			public byte Day { get { return (byte)date.Day; } }
			public byte Hour { get { return (byte)date.Hour; } }
			public byte Minutes { get { return (byte)date.Minute; } }
			public byte Seconds { get { return (byte)date.Second; } }
			public ushort Milliseconds { get { return (ushort)date.Millisecond; } }
		}
	}
}
