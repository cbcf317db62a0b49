/*
 * Turns the shared drop-down into a command list: each AddCommand call appends a CommandItem to
 * the base stack, and DropDownItem's click handling hides the menu before the item's action runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Garsatra.Editor.View.Components
{
    /// <summary>
    /// The editor's menu of commands: each entry shows a text and runs its action when chosen.
    /// </summary>
    public class CommandsDropDownMenu : DropDownMenu
    {
        public CommandsDropDownMenu()
            : base()
        {
            // Without this the base Show does nothing, so the menu could never open.
            CanBeShown = true;
        }

        public void AddCommand(string text, Action action)
        {
            // A plain text becomes a binding to a fixed source, so both overloads build the same
            // kind of entry.
            AddCommand(new Binding { Source = text }, action);
        }

        /// <summary>
        /// The entry's text follows the binding.
        /// </summary>
        public void AddCommand(BindingBase text, Action action)
        {
            // Entries appear in the order they are added.
            stack.Children.Add(new CommandItem(text, action));
        }

        private class CommandItem : DropDownItem
        {
            private Action action;

            public CommandItem(BindingBase text, Action theAction)
            {
                action = theAction;
                var label = new Label
                {
                    Foreground = Brushes.GhostWhite,
                    Margin = new Thickness(5, 0, 10, 0)
                };
                label.SetBinding(ContentControl.ContentProperty, text);
                SetChild(label);
            }

            protected override void ItemChosen()
            {
                // Runs after the menu has already been hidden.
                action();
            }
        }
    }
}
