/*
 * Sorts a copy of the list with quicksort around the middle element and returns it; the input list
 * keeps its order. compare(a, b) returning true means a belongs after b, so (a, b) => a > b sorts
 * ascending.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Informatik3.DataHandling
{
    class QuickSort<C>
    {
        public List<C> Sort(List<C> inputList, Func<C,C,bool> compare)
        {
            List<C> sortedList = inputList.ToList();

            QuickSortAlgorithm(sortedList, compare, 0, inputList.Count - 1);
            return sortedList;
        }

        private void QuickSortAlgorithm(List<C> inputList, Func<C, C, bool> compare, int leftBound, int rightBound)
        {
            // Lists with fewer than two items come back unchanged, including an empty list, where
            // rightBound is -1.
            if (inputList == null || compare == null || inputList.Count < 2)
            {
                return;
            }
            else
            {
                int tmpLeftBound = leftBound;
                int tmpRightBound = rightBound;
                C anchor = inputList[(leftBound + rightBound) / 2];

                do
                {
                    while (compare(anchor, inputList[tmpLeftBound])) tmpLeftBound++;
                    while (compare(inputList[tmpRightBound], anchor)) tmpRightBound--;
                    // Once both scans stop, the out-of-place pair is swapped and both cursors move
                    // on. When the cursors cross, leftBound..tmpRightBound and
                    // tmpLeftBound..rightBound are sorted recursively.
                    if (tmpLeftBound <= tmpRightBound)
                    {
                        Swap(inputList, tmpRightBound, tmpLeftBound);
                        tmpLeftBound++;
                        tmpRightBound--;
                    }
                } while (tmpLeftBound <= tmpRightBound);

                if (rightBound > tmpLeftBound) QuickSortAlgorithm(inputList, compare, tmpLeftBound, rightBound);
                if (leftBound < tmpRightBound) QuickSortAlgorithm(inputList, compare, leftBound, tmpRightBound);

            }
        }

        private void Swap(List<C> list, int i1, int i2)
        {
            C tmp = list[i1];
            list[i1] = list[i2];
            list[i2] = tmp;
        }
    }


}
