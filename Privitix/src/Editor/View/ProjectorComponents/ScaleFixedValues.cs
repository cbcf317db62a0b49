/*
 * Steps a zoom through a fixed ladder of scale levels from 0.25 to 4. The index starts at 3, which
 * is scale 1, and can be snapped to the nearest level. The Peek methods read the neighboring level
 * without moving, and the Move methods commit to it. The ends are clamped, so the index never
 * wraps around.
 */
using System;

namespace Garsatra.Editor.View.ProjectorComponents
{
    class ScaleFixedValues
    {
        double[] scales = { 0.25, 0.5, 0.75, 1, 1.5, 2, 2.5, 3, 3.5, 4 };
        int index = 3;

        public void SetClosestToCurrent(double scale)
        {
            index = FindClosest(scale);
        }

        int FindClosest(double scale)
        {
            double currentScale = scales[0];
            double diff = Math.Abs(scale - currentScale);
            double newDiff = 0;
            double newScale = 0;
            int candidateToSet = 0;
            for (int i = 1; i < scales.Length; i++)
            {
                newScale = scales[i];
                newDiff = Math.Abs(scale - newScale);
                // The comparison is strict, so a tie keeps the lower level, e.g. 1.25 snaps to 1
                // and not 1.5.
                if (newDiff < diff)
                {
                    diff = newDiff;
                    candidateToSet = i;
                }
            }
            return candidateToSet;
        }
        
        public double PeekNext()
        {
            return scales[NextIndex];
        }

        public void MoveToNext()
        {
            index = NextIndex;
        }

        public double PeekPrevious()
        {
            return scales[PreviousIndex];
        }

        public void MoveToPrevious()
        {
            index = PreviousIndex;
        }

        int NextIndex
        {
            get
            {
                int nextIndex = index + 1;
                // At the top level (4) the next index stays the same, so PeekNext returns 4 again.
                if (nextIndex >= scales.Length)
                {
                    nextIndex = scales.Length - 1;
                }
                return nextIndex;
            }
        }

        int PreviousIndex
        {
            get
            {
                int prevIndex = index - 1;
                // At the bottom level (0.25) the index stays at 0.
                if (prevIndex < 0)
                {
                    prevIndex = 0;
                }
                return prevIndex;
            }
        }
    }
}
