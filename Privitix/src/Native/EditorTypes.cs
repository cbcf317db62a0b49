using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Garsatra.Native
{
	/// <summary>
	/// The language of the editor's texts.
	/// </summary>
	public enum EditorLanguage { English, Russian }

	/// <summary>
	/// Where the editor sends a picture: the account (unsorted, or one of its folders) or one of
	/// the hosts set up in the settings.
	/// </summary>
	public enum UploadTarget { FTP, Garsatra, GarsatraFolder, S3, SFTP, WebDav }

	/// <summary>
	/// One upload asked for in the editor. A share page prefix, when set, opens with the link once
	/// the upload is done.
	/// </summary>
	public class UploadInfo
	{
		public UploadTarget target;
		public string folderId;
		public string shareUrl;
	}

	/// <summary>
	/// The drawing style and the upload hosts the editor starts with.
	/// </summary>
	public class EditorInputProperties
	{
		public Color shapeColor;
		public bool hasShadow;
		public double lineWidth;
		public bool wholeImageShadow;
		public int lastUsedTool;
		public bool forceAngle;
		public bool isSFTPset;
		public bool isFTPset;
		public bool isWebDAVset;
		public bool isAmazonS3set;
	}

	/// <summary>
	/// The drawing style the editor ended with, and its last picture and title.
	/// </summary>
	public class EditorOutput
	{
		public bool hasShadow;
		public double lineWidth;
		public Color shapeColor;
		public bool wholeImageShadow;
		public int lastUsedTool;
		public BitmapSource lastImage;
		public string imageTitle;
	}

	public delegate void EditorClosedResponder(EditorOutput output);

	/// <summary>
	/// Gets the picture and its title; true closes the editor.
	/// </summary>
	public delegate bool ImageResponder(BitmapSource image, string title);

	/// <summary>
	/// Gets the path of a picture file to open in the outside program; true when it started.
	/// </summary>
	public delegate bool OpenExternalResponder(string fileName);

	/// <summary>
	/// Gets the picture, its title and where to send it; true closes the editor.
	/// </summary>
	public delegate bool UploadResponder(BitmapSource image, string title, UploadInfo info);

	/// <summary>
	/// Gets the handle of the editor that asks for one more screenshot; true when the crop started.
	/// </summary>
	public delegate bool SecondScreenshotResponder(int editorHandle);

	/// <summary>
	/// What the program does for the editor's actions.
	/// </summary>
	public class Responders
	{
		public EditorClosedResponder onEditorClose;
		public ImageResponder onPrintImage;
		public OpenExternalResponder onOpenInExternalEditor;
		public ImageResponder onSaveImage;
		public UploadResponder onUploadImage;
		public SecondScreenshotResponder onEditorSecondScreenshot;
	}
}
