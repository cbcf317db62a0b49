/*
 * Registers the privitix URL scheme through URLschemeManager, so the shell starts the program with
 * "/msnapscheme" followed by the clicked URL.
 */
namespace Garsatra.SystemTools
{
    class PrivitixURLScheme : URLschemeManager
    {
        public PrivitixURLScheme(string pathToExe) : base(pathToExe) { }

        protected override string ProtocolDescription
        {
            get { return "URL:Privitix"; }
        }
        protected override string Scheme
        {
            get { return "privitix"; }
        }
        protected override string CreateShellOpenLine()
        {
            // The shell puts the full URL in place of %1; the quotes keep paths with spaces whole.
            return "\"" + pathToExe + "\" \"/msnapscheme\" \"%1\"";
        }
        protected override string CreateIconLine()
        {
            return "\"" + pathToExe + ", " + ProgramIconNumber + "\"";
        }
    }
}
