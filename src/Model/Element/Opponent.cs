/*
 * Defines the decisions an opponent can make and a record of one opponent's ID, decision, points
 * and total, set only through the constructor.
 */
namespace Informatik3.Model.Element
{
    public enum EDecision { FIGHT, REST, STAG, BUNNY, SWORD, ALCHEMY, MAGIC, NONE }

    public class Opponent
    {
        private int id;
        private int points;
        private int total;
        private EDecision decision;

        /// <summary>
        /// Values are stored exactly as given, with no range or null checks.
        /// </summary>
        public Opponent(int id, EDecision decision, int points, int total)
        {
            this.id = id;
            this.decision = decision;
            this.points = points;
            this.total = total;
        }

        public int Id
        {
            get { return id; }
        }

        public EDecision Decision
        {
            get { return decision; }
        }

        public int Points
        {
            get { return points; }
        }

        public int Total
        {
            get { return total; }
        }
    }
}
