using System.IO;
using System.Windows.Media.Imaging;
using Garsatra.AppSettings;
using Garsatra.Files;

namespace Garsatra.Server
{
	/// <summary>
	/// One picture for the upload queue, encoded when it is made: JPEG when FileFormatIndex is 1,
	/// PNG otherwise. A null uploader means the one chosen in settings.
	/// </summary>
	public class ImageRequest
	{
		public ImageRequest(BitmapSource thePicture, FileTitle theTitle, bool theFromEditor, string theFolderId, string theShareUrl, Uploader theUploader)
		{
			Picture = thePicture;
			Title = theTitle;
			FromEditor = theFromEditor;
			FolderId = theFolderId;
			ShareUrl = theShareUrl;
			Uploader = theUploader;

			BitmapEncoder encoder;
			if (SettingsManager.Instance.FileFormatIndex == 1)
			{
				encoder = new JpegBitmapEncoder { QualityLevel = SettingsManager.Instance.JpegQuality };
				Extension = "jpg";
				Format = "jpeg";
			}
			else
			{
				encoder = new PngBitmapEncoder();
				Extension = "png";
				Format = "png";
			}
			encoder.Frames.Add(BitmapFrame.Create(thePicture));
			using (var stream = new MemoryStream())
			{
				encoder.Save(stream);
				Buffer = stream.ToArray();
			}
		}

		public BitmapSource Picture { get; private set; }

		public FileTitle Title { get; private set; }

		public bool FromEditor { get; private set; }

		public string FolderId { get; private set; }

		public string ShareUrl { get; private set; }

		public Uploader Uploader { get; private set; }

		/// <summary>
		/// The encoded picture.
		/// </summary>
		public byte[] Buffer { get; private set; }

		/// <summary>
		/// "png" or "jpg".
		/// </summary>
		public string Extension { get; private set; }

		/// <summary>
		/// The MIME subtype: "png" or "jpeg".
		/// </summary>
		public string Format { get; private set; }
	}
}
