using System;

namespace Informatik3.Pathfinding
{
    /// <summary>
    /// Base type of every observer that an IObservable holds in its ObserverList.
    /// </summary>
    public interface IObserver
    {
    }
}
