/*
 * Declares access to an object's observer list so it can be read and replaced.
 */
using System;

namespace Informatik3.Pathfinding
{
    public interface IObservable<T> where T : IObserver
    {
        ObserverList<IObserver> getObservers();

        void setObservers(ObserverList<IObserver> obs);
    }
}
