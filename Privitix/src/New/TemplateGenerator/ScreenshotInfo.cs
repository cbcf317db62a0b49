/*
 * Answers template specifiers from a stored window title: only W yields it, a null title is stored
 * as empty, and any other specifier yields an empty string.
 */
using System;

namespace Garsatra.New.TemplateGenerator {
    internal class ScreenshotInfo : IScreenshotInfo {
        private string windowName;
        public ScreenshotInfo(string theWindowName) {
            this.windowName = theWindowName != null ? theWindowName : String.Empty;
        }

        public string ResolveSpecifier(string specifier) {
            string res = String.Empty;
            if(specifier == "W") {
                res = windowName;
            }
            return res;
        }
    }
}
