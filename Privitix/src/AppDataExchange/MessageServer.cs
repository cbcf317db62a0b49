using System;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using Garsatra.Commands;
using Garsatra.Language;
using Garsatra.Logs;
using Garsatra.Measure;

namespace Garsatra.AppDataExchange
{
    /// <summary>
    /// The running copy's side of the exchange: it listens on the main window for the message a
    /// second start sends (MessageClient), answers Ack, and runs what the link asks for.
    /// </summary>
    public class MessageServer
    {
        private readonly uint message = MessageClient.Message;

        public MessageServer(Window owner)
        {
            HwndSource.FromHwnd(new WindowInteropHelper(owner).Handle).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if ((uint)msg != message)
                return IntPtr.Zero;

            handled = true;
            var kind = (ExchangeKind)wParam.ToInt32();
            int number = lParam.ToInt32();
            if (kind == ExchangeKind.Here)
            {
                ApplicationManager.instance.trayIcon?.ShowBalloon(LanguageManager.Instance.Text(Phrases.Main_GarsatraHereMessage),
                    LanguageManager.Instance.Text(Phrases.Main_GarsatraHereTitle), null, 3000);
            }
            else
            {
                // The links download or wait for the user, so the sender is answered at once and
                // the work goes to the pool.
                ThreadPool.QueueUserWorkItem(state => Act(kind, number));
            }
            return new IntPtr(MessageClient.Ack);
        }

        private static void Act(ExchangeKind kind, int number)
        {
            try
            {
                switch (kind)
                {
                    case ExchangeKind.Resnap:
                        new ResnapCommand(number).Execute();
                        break;
                    case ExchangeKind.PrivitixScheme:
                        new PrivitixSchemeCommand(number).Execute();
                        break;
                    case ExchangeKind.Upload:
                        // The share window opens beside the pointer, as after a drop.
                        var pointer = System.Windows.Forms.Cursor.Position;
                        var point = new Point(MeasuresProvider.FromPixelsToUnitsX(pointer.X), MeasuresProvider.FromPixelsToUnitsY(pointer.Y));
                        new FilesDroppedCommand(new[] { ResponseManager.Read(kind, number) }, point).Execute();
                        break;
                    case ExchangeKind.FromBrowser:
                        Login.LoginManager.CompleteFacebookLogin(ResponseManager.Read(kind, number));
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("MessageServer.Act", ex);
            }
        }
    }
}
