/*
 * Generic binary search over a list ordered so that test returns zero for the wanted item, a
 * positive value for items after it and a negative value for items before it.
 */
using System;
using System.Collections.Generic;

namespace Informatik3.DataHandling
{
    class BinarySearch<C>
    {
        public C Find(List<C> inputList, Func<C,int> test)
        {
            // A null list, a null test or an empty list gives default(C), the same result as not
            // found.
            if (inputList == null || test == null || inputList.Count == 0)
            {
                return default(C);
            }
            else
            {
                return BinarySearchAlgorithm(inputList, test, 0, inputList.Count-1);
            }
        }

        private C BinarySearchAlgorithm(List<C> inputList, Func<C,int> test, int leftBound, int rightBound)
        {
            if (leftBound > rightBound)
            {
                return default(C);
            }
            // Probes the middle item: with bounds 0 and 4 it checks index 2; a positive result
            // narrows to 0..1, a negative one to 3..4, and crossed bounds end the search.
            C anchor = inputList[(leftBound + rightBound) / 2];
            if (test(anchor) == 0)
            {
                return anchor;
            }
            else if (test(anchor) > 0)
            {
                return BinarySearchAlgorithm(inputList, test, leftBound, (leftBound + rightBound) / 2 - 1);
            }
            else if (test(anchor) < 0)
            {
                return BinarySearchAlgorithm(inputList, test, (leftBound + rightBound)/2 + 1, rightBound);
            }
            return default(C);
        }
    }
}
