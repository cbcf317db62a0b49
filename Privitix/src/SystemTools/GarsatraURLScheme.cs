/*
 * Registers the garsatra URL scheme through URLschemeManager, so the shell starts the program with
 * "/resnap" followed by the clicked URL.
 */
namespace Garsatra.SystemTools
{
    class GarsatraURLScheme : URLschemeManager
    {
        public GarsatraURLScheme(string pathToExe) : base(pathToExe) { }

        protected override string ProtocolDescription
        {
            get { return "URL:Garsatra"; }
        }
        protected override string Scheme
        {
            get { return "garsatra"; }
        }
        protected override string CreateShellOpenLine()
        {
            // The shell puts the full URL in place of %1; the quotes keep paths with spaces whole.
            return "\"" + pathToExe + "\" \"/resnap\" \"%1\"";
        }
        protected override string CreateIconLine()
        {
            return "\"" + pathToExe + ", " + ProgramIconNumber + "\"";
        }
    }
}
