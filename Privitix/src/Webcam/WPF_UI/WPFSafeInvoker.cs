/*
 * Runs a delegate synchronously on a given WPF dispatcher at Normal priority. Any exception
 * becomes a false return instead of escaping to the caller.
 */
using System.Windows.Threading;
using System.Windows;

namespace Garsatra.Webcam.WPF_UI
{   
    public class WPFSafeInvoker
    {
        private Dispatcher disp;

        public WPFSafeInvoker(Dispatcher dispatcher)
        {
            disp = dispatcher;
        }

        public bool Invoke(InvokeMethod method)
        {
            bool result = true;
            try
            {
                disp.Invoke(DispatcherPriority.Normal, method);
            }
            catch
            {
                result = false;
            }

            return result;
        }
    }
}
