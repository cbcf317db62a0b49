/*
 * Writes a byte buffer to a new, randomly named .png file in the system temp folder when
 * constructed, and exposes its path. Dispose deletes the file if it exists and ignores any error.
 */
using System;
using System.IO;

namespace Garsatra.Server
{
	public class TempImageFile : IDisposable
	{
		private string filePath;
		public string FilePath { get { return filePath; } }
		public TempImageFile(byte[] buffer)
		{
			this.PreparePath();
			this.WriteBuffer(buffer);
		}

		#region PreparePath
		private void PreparePath()
		{
			filePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
		}
		#endregion
		#region WriteBuffer
		private void WriteBuffer(byte[] buffer)
		{
			File.WriteAllBytes(filePath, buffer);
		}
		#endregion
		#region Dispose
		public void Dispose()
		{
			try
			{
				DeleteFile();
			}
			catch { }
		}

		private void DeleteFile()
		{
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}
		}
		#endregion
	}
}
