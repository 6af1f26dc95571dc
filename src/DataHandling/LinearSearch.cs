/*
 * Checks every item and returns the last one that meets the criterion, or default(C) when none
 * does.
 */
using System;
using System.Collections.Generic;

namespace Informatik3.DataHandling
{
    class LinearSearch<C>
    {
        public C Find(List<C> list, Func<C, bool> criterion)
        {
            C searchResult = default(C);
            for(int j = 0; j < list.Count; j++){
                if (criterion(list[j]))
                {
                    // There is no early exit, so later matches overwrite earlier ones.
                    searchResult = list[j];
                }
            }
            return searchResult;
        }
    }
}
