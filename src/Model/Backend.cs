/*
 * Holds the client's game state in memory: the map, the known players and dragons, a queue of chat
 * messages, fight results, and the time, own ID and online count reported by the server. Store
 * methods add an entity only if no equal one is already listed, while Update methods replace an
 * equal entry in place or store it when absent; players are equal when their Ids match. Updating a
 * player hands the observers of the replaced instance to the new one and notifies them, which is
 * how registered observers learn of movement. The getters return the live collections, so callers
 * that change them change this state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Informatik3.DataHandling;
using Informatik3.Model.Element;
using Informatik3.Pathfinding;

namespace Informatik3.Model
{
    public class Backend : IBackend
    {
        private Map map;
        private List<Player> players = new List<Player>();
        private List<Dragon> dragons = new List<Dragon>();
        private Queue<ChatMessage> chatMessages = new Queue<ChatMessage>();
        private List<Result> results = new List<Result>();
        private String srvMsg;
        private long srvTime;
        private int ownID;
        private int playersOnline;

        /// <summary>
        /// Returns the ID of the player, which is on the same mapcell as your player.
        /// </summary>
        /// <returns>ID of a player.</returns>
        /// <exception cref="Exception"></exception>
        public int GetPlayerIdOnSameMapcell()
        {
            // The own player is the one whose Id matches ownID; its coordinates are the reference
            // for the search below.
            Player myPlayer = new LinearSearch<Player>().Find(players, player => player.Id == ownID);
            Player otherPlayer = null;
            // Returns the first other player in list order whose X and Y both equal the own
            // player's; e.g. own player at (2,3) with player 5 and then player 8 also at (2,3)
            // gives 5.
            foreach (Player player in players)
            {
                if (player.Id != OwnID)
                {
                    if (player.getXPosition() == myPlayer.getXPosition())
                    {
                        if (player.getYPosition() == myPlayer.getYPosition())
                        {
                            otherPlayer = player;
                            break;
                        }
                    }
                }
            }
            // No match, including when only the own player is listed, is reported by throwing
            // rather than by returning a sentinel ID.
            if (otherPlayer == null)
            {
                throw new Exception("There is no player on the same mapcell!");
            }
            return otherPlayer.Id;
        }

        public void StorePlayer(Player p)
        {
            // IndexOf uses Player.Equals, which compares only Id, so a second instance with a
            // known Id is ignored here even if its position differs; UpdatePlayer is the way to
            // replace it.
            if (players.IndexOf(p) < 0)
            {
                players.Add(p);
            }
        }

        public void StorePlayers(List<Player> ps)
        {
            foreach(Player p in ps)
            {
                if (players.IndexOf(p) < 0)
                {
                    players.Add(p);
                }
            }
        }

        public void RemovePlayer(Player p)
        {
            players.Remove(p);
        }

        public void StoreMap(Map m)
        {
            this.map = m;
        }

        public void StoreDragon(Dragon d)
        {
            // The duplicate check relies on Dragon's equality; when an equal dragon is already
            // present, the old instance is kept.
            if (dragons.IndexOf(d) < 0)
            {
                dragons.Add(d);
            }
        }

        
        public void RemoveDragon(Dragon d)
        {
            dragons.Remove(d);
        }

        public Map GetMap()
        {
            return map;
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public List<Dragon> GetDragons()
        {
            return dragons;
        }

        public List<Player> GetPlayers()
        {
            return players;
        }

        public Queue<ChatMessage> GetChatMessages()
        {
            return chatMessages;
        }

        /// <summary>
        /// Returns null when the queue is empty instead of throwing, so callers can poll; each
        /// non-null result is removed from the queue.
        /// </summary>
        public ChatMessage GetChatMessage()
        {
            ChatMessage message = null;
            // check if queue contains at least 1 item
            if (chatMessages.Count > 0)
            {
                // remove 1 item from queue
                message = chatMessages.Dequeue();
            }
            return message;
        }

        public void AddChatMessage(ChatMessage message)
        {
            // Keeps null out of the queue through this path, so a null from GetChatMessage signals
            // an empty queue.
            if (message != null)
            {
                chatMessages.Enqueue(message);
            } else
            {
                throw new Exception("Error in Backend.SetMessage(): You cannot add 'null' to the messages-queue.");
            }
        }

        public List<Result> GetResults()
        {
            return results;
        }

        public Result GetResult(int x)
        {
            // Any index outside 0 to Count-1 gives null; e.g. with three results, GetResult(3) and
            // GetResult(-1) both return null.
            if (results != null && x >= 0 && x < results.Count)
            {
                return results[x];
            }
            return null;
        }

        public void StoreResult(Result r)
        {
            if (r != null)
            {
                results.Add(r);
            }
            else
            {
                throw new Exception("Error in Backend.StoreResult(): You cannot add 'null' to the result-list.");
            }
        }

//---------------------------------
// Constructor & Invariant
//---------------------------------

protected void ObjectInvariant()
{
}

//---------------------------------
// Properties
//---------------------------------

public int PlayersCount
{
    get {
        if (players == null)
        {
            return 0;
        }
        return players.Count;
    }
}

public string ServerMessage
{
    get {
        return srvMsg;
    }
}

public long ServerTime
{
    get {
        return srvTime;
    }
    set {
        srvTime = value;
    }
}

public int OwnID
{
    get {
        return ownID;
    }
    set {
        // Zero and any positive ID are accepted; a negative value throws and leaves the previous
        // ID unchanged.
        if (value >= 0)
        {
            ownID = value;
        } else
        {
            throw new Exception("Error in Backend.OwnID: Invalid ID.");
        }
    }
}

public int PlayersOnline
{
    get {
        return playersOnline;
    }
    set {
        // Zero is allowed; only negative counts are rejected.
        if (value >= 0)
        {
            playersOnline = value;
        } else
        {
            throw new Exception("Error in Backend.PlayersOnline: The amount of online players must not be null.");
        }
    }
}

        /// <summary>
        /// Replaces the equal dragon at its existing position, so list order is kept; otherwise the
        /// dragon is added through StoreDragon.
        /// </summary>
        public void UpdateDragon(Dragon d)
        {
            // store the dragon in case it does not exist yet
            int index = dragons.IndexOf(d);
            if (index >= 0)
            {
                dragons[index] = d;
            }
            else
            {
                StoreDragon(d);
            }
        }

        public void UpdatePlayer(Player p)
        {
            // Update the player in case it exists
            int index = players.IndexOf(p);
            if (index >= 0)
            {
                // Observers registered on the old instance, such as a Pathwalker, move to the
                // incoming one before it takes the slot, so they stay attached across updates.
                ObserverList<Pathfinding.IObserver> observers = players[index].getObservers();
                p.setObservers(observers);
                players[index] = p;
                // Notifying only after the replacement means observers that read the backend see
                // the new position.
                p.notifyObservers();
            }
            // store the player otherwise
            else
            {
                StorePlayer(p);
            }
        }

        /// <summary>
        /// Throws when no map is stored; otherwise finds the first row holding a cell equal to m,
        /// then its column, and puts m into that slot. If no row holds an equal cell, the map is
        /// left unchanged.
        /// </summary>
        public void UpdateMapcell(IMapcell m)
        {
            if (GetMap() == null)
            {
                throw new Exception("The mapcell cannot be updated if the map is null.");
            }
            else
            {
                int lineIndex = 0;
                IMapcell[][] lines = GetMap().tiles;
                foreach (IMapcell[] line in lines)
                {
                    if (line.Contains(m))
                    {
                        // The column index counts the cells before the first equal one in that
                        // row.
                        int colIndex = 0;
                        foreach (IMapcell mapcell in line)
                        {
                            if (mapcell.Equals(m))
                            {
                                break;
                            }
                            colIndex++;
                        }
                        GetMap().tiles[lineIndex][colIndex] = m;
                        break;
                    }
                    lineIndex++;
                }
            }
        }
}
}
