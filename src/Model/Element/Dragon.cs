namespace Informatik3.Model.Element
{
    /// <summary>
    /// X and Y can only be set; reads go through getXPosition and getYPosition.
    /// </summary>
    public class Dragon : IPositionable
    {
        private int x;
        private int y;
        private int id;
        public bool busy;
        public string description;

        /// <summary>
        ///     Creates a new Dragon at the given position
        /// </summary>
        public Dragon(int id, int xPos, int yPos)
        {
            this.id = id;
            x = xPos;
            y = yPos;
            busy = false;
            // The default description embeds the id, so id 7 gives "A dragon. (ID 7)".
            description = "A dragon. (ID " + id + ")";
        }

        /// <summary>
        ///     Sets the x position of the dragon
        /// </summary>
        public int X
        {
            set { x = value; }
        }

        /// <summary>
        ///     Sets the y position of the dragon
        /// </summary>
        public int Y
        {
            set { y = value; }
        }

        /// <summary>
        ///     Gets the x position of the dragon
        /// </summary>
        public int getXPosition()
        {
            return x;
        }

        /// <summary>
        ///     Gets the y position of the dragon
        /// </summary>
        public int getYPosition()
        {
            return y;
        }

        /// <summary>
        ///     Gets the id of the dragon
        /// </summary>
        public int Id
        {
            get { return id; }
        }

        /// <summary>
        ///     Compares the dragon to the given object
        /// </summary>
        public override bool Equals(object o)
        {
            // Equality rests on the id alone, so dragons with different positions, busy flags or
            // descriptions still count as equal.
            return (o is Dragon) && ((o as Dragon).Id == Id);
        }

        /// <summary>
        ///     Gives a string description of the dragon
        /// </summary>
        public override string ToString()
        {
            // The busy flag is read at call time, so the text reflects the current state.
            return "Dragon (" + id + ") at (" + getXPosition() + ", " + getYPosition() + ") is " +
                   (busy ? "busy" : "not busy") + " at the moment. " + "Descripton: " + description;
        }
    }
}
