/*
 * Represents a player on the map with an ID, coordinates, points, a busy flag and a description,
 * and keeps a list of observers that it notifies of changes. Identity is the ID alone: Equals
 * ignores every other field, so a throwaway instance such as new Player(id, 0, 0) can serve as a
 * search key in list lookups.
 */
using System;
using Informatik3.Pathfinding;

namespace Informatik3.Model.Element
{
    public class Player : IPositionable, Pathfinding.IObservable<IPlayerObserver>
    {

        private int id;
        private int x;
        private int y;
        private int points;
        private bool busy;
        private String description;
        /// <summary>
        /// Replaced wholesale by setObservers, which is how an updated instance inherits the
        /// watchers of the one it replaces.
        /// </summary>
        private ObserverList<IObserver> observers;

        public Player(int id, int x, int y)
        {
            this.id = id;
            this.x = x;
            this.y = y;
            this.observers = new ObserverList<IObserver>();
        }

        /// <summary>
        /// There is no duplicate check, so adding the same observer twice makes it called twice per
        /// notification.
        /// </summary>
        public void addObserver(IPlayerObserver observer)
        {
            observers.Add(observer);
        }

        public void notifyObservers()
        {
            // The foreach casts each stored IObserver to IPlayerObserver, so every entry must
            // implement that interface.
            foreach(IPlayerObserver observer in observers)
            {
                observer.onChange();
            }
        }

        public ObserverList<IObserver> getObservers()
        {
            return observers;
        }

        public void setObservers(ObserverList<IObserver> obs)
        {
            this.observers = obs;
        }

        public bool Busy
        {
            get { return busy; }
            set { busy = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public int Id
        {
            get { return id; }
        }

        /// <summary>
        /// The X and Y setters are write-only; position is read through getXPosition and
        /// getYPosition.
        /// </summary>
        public int X
        {
            set { x = value; }
        }

        public int Y
        {
            set { y = value; }
        }

        public int Points
        {
            get { return points; }
            set { points = value; }
        }

        public int getXPosition()
        {
            return x;
        }

        public int getYPosition()
        {
            return y;
        }

        public override bool Equals(object o) { return o is Player && (o as Player).Id == this.Id; }
        public override string ToString() { return $"Player ({id}) at ({getXPosition()}, {getYPosition()}) with {Points} points is {(busy ? "busy" : "not busy")} at the moment. Descripton: {description}"; }
    }
}
