using Garsatra;

namespace Privitix
{
    public partial class GarsatraRun
    {
        partial void OpenMainWindow()
        {
            new MainWindow();
        }
    }
}
