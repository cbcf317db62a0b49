using System;
using Garsatra.Logs;
using Privitix;

namespace Garsatra.AppDataExchange
{
    /// <summary>
    /// The second start's side of the exchange: it stores the link under a number and sends kind
    /// and number to the saved main window, whose MessageServer answers with Ack.
    /// </summary>
    public static class MessageClient
    {
        public const string MessageName = "Garsatra.AppDataExchange";
        /// <summary>
        /// The MessageServer's answer. Any other window (a stale handle now owned by another
        /// program) answers 0, so the link is not taken to be handed over.
        /// </summary>
        public const int Ack = 0x4753;
        private const uint Timeout = 5000;

        public static uint Message
        {
            get { return Interop.RegisterWindowMessage(MessageName); }
        }

        /// <summary>
        /// True when a running copy took the link (null for none); the link is not kept otherwise.
        /// </summary>
        public static bool HandOff(ExchangeKind kind, string link)
        {
            int number = 0;
            try
            {
                IntPtr window = MainWindowManager.ReadMainWindowHandle();
                if (window == IntPtr.Zero)
                    return false;
                if (link != null)
                    number = ResponseManager.Write(kind, link);

                UIntPtr answer;
                IntPtr sent = Interop.SendMessageTimeout(window, Message, new UIntPtr((uint)kind), new IntPtr(number),
                    Interop.SendMessageTimeoutFlags.SMTO_BLOCK | Interop.SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, Timeout, out answer);
                if (sent != IntPtr.Zero && answer.ToUInt32() == Ack)
                    return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("MessageClient.HandOff", ex);
            }
            if (number != 0)
                ResponseManager.Read(kind, number);
            return false;
        }
    }
}
