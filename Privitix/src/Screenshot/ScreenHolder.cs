/*
 * Takes a snapshot of the big screens reported by ScreenProvider at construction and later checks
 * whether the current set still matches it. A screen counts as matching if SameWith holds against
 * any stored entry, and the totals must also be equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garsatra.Measure;
using System.Windows;

namespace Garsatra.Screenshot
{
    public class ScreenHolder
    {
        private List<BigScreenMeasures> screens;
        public ScreenHolder()
        {
            screens = new List<BigScreenMeasures>();
            FillScreens();
        }

        /// <summary>
        /// Appends without clearing, so calling it again after construction duplicates the stored
        /// entries and the count check in AreScreensSame then fails.
        /// </summary>
        public void FillScreens()
        {
            foreach (var screen in ScreenProvider.EnumerateBigScreens())
            {
                screens.Add( screen );
            }
        }

        public bool AreScreensSame()
        {
            bool screensAreSame = true;

            int counter = 0;

            foreach (var screen in ScreenProvider.EnumerateBigScreens())
            {
                counter++;
                bool screenIsFound = false;
                foreach (var measureScreen in screens)
                {
                    if (measureScreen.SameWith(screen))
                    {
                        screenIsFound = true;
                    }
                }
                if (!screenIsFound)
                {
                    screensAreSame = false;
                }
            }

            // Catches removed or added screens the per-screen loop misses: stored two, now three
            // where two match, gives counter 3 against Count 2, so false.
            if (counter != screens.Count)
            {
                screensAreSame = false;
            }

            return screensAreSame;
        }
    }
}
