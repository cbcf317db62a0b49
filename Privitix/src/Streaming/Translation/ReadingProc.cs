/*
 * Runs a background thread that keeps reading Message objects from a network stream until stopped.
 * Each message on the stream is preceded by a four-byte big-endian length. Any read failure other
 * than an abort is logged and reported through ThreadFailed, which fires on the reading thread.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Garsatra.Logs;
using ProtoBuf;

namespace Garsatra.Streaming.Translation {
	public class ReadingProc {
		public delegate void ThreadFailedDelegate();
		public event ThreadFailedDelegate ThreadFailed;
		private void OnThreadFailed() {
			if (ThreadFailed != null) {
				ThreadFailed();
			}
		}

		private bool doContinue = false;
		private Thread readThread;
		private NetworkStream stream;

		/// <summary>
		/// The thread is only created here, so Start must be called exactly once because a Thread
		/// cannot be started twice.
		/// </summary>
		public ReadingProc(NetworkStream theStream) {
			readThread = new Thread(ThreadProc);
			readThread.IsBackground = true;
			stream = theStream;
		}

		public void Start() {
			doContinue = true;
			readThread.Start();
		}

		public void Stop() {
			try {
				doContinue = false;
				if (readThread != null && readThread.IsAlive) {
					// The read blocks, so clearing doContinue ends the loop only after the next
					// message arrives; waiting one second and then aborting limits how long Stop
					// can take.
					readThread.Join(1000);
					if (readThread.IsAlive) {
						readThread.Abort();
						if (readThread.IsAlive) {
							readThread.IsBackground = true;
						}
					}
				}
			}
			catch (Exception ex) {
				Logger.Instance.WriteExceptionToLog("Reading.Stop", ex);
			}
		}

		private void ThreadProc(object start) {
			try {
				while (doContinue) {
					Message message = Serializer.DeserializeWithLengthPrefix<Message>(stream, PrefixStyle.Fixed32BigEndian);
				}
			}
			catch (ThreadAbortException) {
				doContinue = false;
			}
			catch (Exception ex) {
				Logger.Instance.WriteExceptionToLog("Reading.ThreadProc", ex);
				OnThreadFailed();
			}
		}
	}
}
