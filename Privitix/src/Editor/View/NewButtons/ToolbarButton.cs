/*
 * Adds a Position dependency property, defaulting to AllRound, to the selectable button chain;
 * nothing in this class reads it.
 */
using System.Windows;

namespace Garsatra.Editor.View.NewButtons
{
    public abstract class ToolbarButton : SelectableButton
    {

        #region Properties

        public ToolbarButtonPosition Position
        {
            get { return (ToolbarButtonPosition)this.GetValue(ToolbarButton.PositionProperty); }
            set { this.SetValue(ToolbarButton.PositionProperty, value); }
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Registered with plain PropertyMetadata and no layout or render flags, so changing
        /// Position does not by itself cause a re-layout or redraw.
        /// </summary>
        public static DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(ToolbarButtonPosition), typeof(ToolbarButton), new PropertyMetadata(ToolbarButtonPosition.AllRound));

        #endregion

        #region Constructor

        protected ToolbarButton()
        {
        }

        #endregion

    }
}
