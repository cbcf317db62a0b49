using System;
using System.IO;
using System.Windows;
using DirectShowLib;
using Garsatra.Logs;

namespace Garsatra.Streaming.Recording {
	/// <summary>
	/// Provides functionality for recording video from a capture graph into a temporary file.
	/// </summary>
	public class RecordingManager {
		private RecordGraph graph;
		private string fileName;

		private bool isPlaying;

		/// <summary>
		/// Обеспечивает получения пути записанного фильма
		/// </summary>
		public string FilePath {
			get { return fileName; }
		}

		/// <summary>
		/// Prepares the recording graph and the target file
		/// </summary>
		/// <param name="rect">Area to record (not used)</param>
		public bool Setup(Int32Rect rect) {
			graph = new RecordGraph();
			fileName = CreateFileName();
			return graph.Setup(fileName);
		}

		/// <summary>
		/// Создает путь к временному файлу
		/// </summary>
		/// <returns></returns>
		private string CreateFileName() {
			RecordFolder folder = new RecordFolder();
			// Random name in the record folder with an .ogv extension; this only builds the path,
			// and graph.Setup receives it.
			return Path.Combine(folder.GetRecordFolder(), Path.GetRandomFileName() + ".ogv");
		}

		/// <summary>
		/// Start записи
		/// </summary>
		public bool Start() {
			try {
				// Cleared before starting so that a throwing graph.Start leaves it false, and Stop
				// then skips Pause and the "stop" report.
				isPlaying = false;
				graph.Start();
				isPlaying = true;
				// Reached only after graph.Start returned, so "start" is reported only for a
				// recording that actually began.
				Garsatra.GoogleAnalytics.GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("screencast", "screencast", "start");
			}
			catch (Exception ex) {
				Logger.Instance.WriteExceptionToLog("RecordingManager.Start", ex);
			}
			return isPlaying;
		}

		/// <summary>
		/// Stop записи и release all resources 
		/// </summary>
		public void Stop() {
			if (graph != null) {
				try {
					// Pause and the "stop" report happen only for a run whose Start succeeded, so
					// every "stop" pairs with a "start".
					if (isPlaying) {
						graph.Pause();
						Garsatra.GoogleAnalytics.GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("screencast", "screencast", "stop");
					}
				}
				catch (Exception ex) {
					Logger.Instance.WriteExceptionToLog("RecordingManager.Stop[1]", ex);
				}
				finally {
					// Reset even when Pause throws, so a repeated Stop never pauses again.
					isPlaying = false;
				}
				// Separate try so the graph is still disposed when Pause failed.
				try {
					graph.Dispose();
				}
				catch (Exception ex) {
					Logger.Instance.WriteExceptionToLog("RecordingManager.Stop[2]", ex);
				}
				// Makes a second Stop a no-op; Start after Stop needs Setup again, otherwise it
				// logs the exception and returns false.
				graph = null;
			}
		}
	}
}
