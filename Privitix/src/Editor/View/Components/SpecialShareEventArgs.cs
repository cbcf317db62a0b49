/*
 * Event data carrying a SpecialShareTarget value, fixed at construction and exposed through the
 * read-only Target property.
 */
using System;

namespace Garsatra.Editor.View.Components
{
    public class SpecialShareEventArgs : EventArgs
    {
        private SpecialShareTarget target;

        public SpecialShareEventArgs(SpecialShareTarget shareTarget)
        {
            target = shareTarget;
        }

        public SpecialShareTarget Target
        {
            get { return target; }
        }
    }
}
