/*
 * A VisualStage with nothing added; all of its behaviour comes from the base class.
 */
using System.Windows.Controls;
using System.Windows;

namespace Garsatra.Editor.View.ProjectorComponents
{
    public class FrontStage : VisualStage
    {
        public FrontStage()
            : base()
        {
        }
        
    }

}
