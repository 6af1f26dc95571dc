/*
 * Defines a list type restricted to observer elements, adding nothing beyond List.
 */
using System;
using System.Collections.Generic;

namespace Informatik3.Pathfinding
{
    public class ObserverList<O> : List<O> where O : IObserver
    {
        public ObserverList()
        {
        }
    }
}
