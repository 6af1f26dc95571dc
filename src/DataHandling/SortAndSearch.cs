/*
 * Static helpers that pick a Player through LinearSearch, so each returns the last matching
 * player, or null when none matches.
 */
using System;
using System.Collections.Generic;
using Informatik3.Model.Element;
using Informatik3.Model;

namespace Informatik3.DataHandling
{
    class SortAndSearch
    {
        public static Player FindNotBusyPlayer(List<Player> players)
        {
            Player notBusy = new LinearSearch<Player>().Find(players, (p1) => !p1.Busy);
            return notBusy;
        }

        public static Player FindPlayerInNeighborhood(List<Player> players, Player referencePlayer, int maxDistance)
        {
            // Euclidean distance, inclusive: positions (0,0) and (3,4) are 5 apart and match for
            // maxDistance 5. The reference player itself is 0 away and matches if it is in the
            // list.
            Player foundPlayer = new LinearSearch<Player>().Find(players, (p1) => Math.Sqrt(Math.Pow(p1.getXPosition() - referencePlayer.getXPosition(),2) + Math.Pow(p1.getYPosition() - referencePlayer.getYPosition(),2)) <= maxDistance);
            return foundPlayer;
        }

        public static Player FindPlayerByName(List<Player> players, string playerName)
        {
            Player foundPlayer = new LinearSearch<Player>().Find(players, (p1) => p1.Description.Equals(playerName));
            return foundPlayer;
        }
    }
}
