namespace Garsatra
{
    /// <summary>
    /// Interface to use possibilities of entering main application thread
    /// </summary>
    public interface IRunInMainThread
    {
        /// <summary>
        /// Invoke method in main application thread
        /// </summary>
        /// <param name="method">Delegate to method for invoking</param>
        void Run(MainThreadMethod method);
    }

    /// <summary>
    /// A parameterless callback handed to IRunInMainThread.Run for execution on the main thread.
    /// </summary>
    public delegate void MainThreadMethod();
}
