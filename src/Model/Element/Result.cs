/*
 * Records one fight round: its number, its delay, whether it is still running, and the two
 * opponents. The constructor assigns through the property setters, so new and changed values pass
 * the same checks: a negative round or delay and a null opponent throw.
 */
using System;

namespace Informatik3.Model.Element
{
    public class Result
    {
        private int round;
        private int delay;
        private Boolean running;
        private Opponent o1;
        private Opponent o2;

        public Result(int round, int delay, bool running, Opponent o1, Opponent o2)
        {
            // Because of the setter order, an invalid round throws before any later value is
            // checked; e.g. round -1 together with a null opponent reports the round error.
            Round = round;
            Delay = delay;
            Running = running;
            O1 = o1;
            O2 = o2;
        }

        public int Round
        {
            get { return round; }
            set
            {
                // Zero is a valid round; only negatives are rejected.
                if(value >= 0)
                {
                    round = value;
                } else
                {
                    throw new Exception("Error in Result.Round: The round attribute cannot be a negative number.");
                }
            }
        }

        public int Delay
        {
            get { return delay; }
            set
            {
                // As with the round, a delay of zero is accepted and only negative delays throw.
                if(value >= 0)
                {
                    delay = value;
                } else
                {
                    throw new Exception("Error in Result.Delay: The delay attribute cannot be a negative number.");
                }
            }
        }

        public bool Running
        {
            get { return running; }
            set { running = value; }
        }

        public Opponent O1
        {
            get { return o1; }
            set {
                if(value != null) {
                    o1 = value;
                } else
                {
                    throw new Exception("Error in Result.O1: an opponent cannot be null.");
                }
            }
        }

        public Opponent O2
        {
            get { return o2; }
            set
            {
                if (value != null)
                {
                    o2 = value;
                }
                else
                {
                    throw new Exception("Error in Result.O2: an opponent cannot be null.");
                }
            }
        }
    }
}
