/*
 * Declares the callback a player calls on its observers when notified.
 */
using System;

namespace Informatik3.Pathfinding
{
    public interface IPlayerObserver : IObserver
    {
        void onChange();
    }
}
