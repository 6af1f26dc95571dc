/*
 * Walks a precomputed path by sending one move command to the server each time the own player's
 * position changes. It registers as an observer of the own player; Backend.UpdatePlayer hands
 * observers to each new player instance and notifies them, which calls onChange and so nextStep.
 * The constructor sends the first move at once, and every later move waits for a reported position
 * change, so at most one move goes out per change. Setting the key flag stops the walk at the next
 * step and discards the path.
 */
using System;
using Informatik3.Model;
using Informatik3.Model.Element;
using System.Collections.Generic;

namespace Informatik3.Pathfinding
{


    public class Pathwalker : IPlayerObserver
    {

        /// <summary>
        /// Cells still to visit; index points at the next one and only grows as moves are sent.
        /// </summary>
        private IMapcell[] path;
        private int index;
        private Client client;
        private IBackend backend;

        private bool keyPressed;

        /// <summary>
        /// The last position seen, used to ignore notifications that do not move the player; both
        /// start at 0 and are bypassed when firstStep is true.
        /// </summary>
        private int xPosPlayer;
        private int yPosPlayer;


        public Pathwalker(Client client, IBackend backend, IMapcell[] pathCells)
        {
            setClient(client);
            setBackend(backend);
            setCoordinates(pathCells);

            List<Player> ps = backend.GetPlayers();
            // A probe player with the own ID finds the real entry because Player.Equals compares
            // only Id; the own player must already be listed, since an index of -1 would throw.
            int playerPos = ps.IndexOf(new Player(backend.OwnID, 0, 0));
            Player ownPlayer = ps[playerPos];
            ownPlayer.addObserver(this);
            // Sends the first move immediately, because no position change has been reported yet.
            nextStep(true);

        }

        public void setKeyPressed(bool keyPressed)
        {
            this.keyPressed = keyPressed;
        }    

        public void setBackend(IBackend backend)
        {
            this.backend = backend;
        }

        public void setClient(Client client)
        {
            this.client = client;
        }

        public void onChange()
        {
            Console.WriteLine("Player changed!");
            nextStep(false);
        }

        public void nextStep(bool firstStep)
        {
            // Acts only with a backend, a client, a path and no key flag. Otherwise a set key flag
            // clears the path and resets itself, and anything else does nothing.
            if (backend != null && client != null && !keyPressed && path != null)
            {
                if (index < path.Length)
                {
                    List<Player> ps = backend.GetPlayers();
                    int playerPos = ps.IndexOf(new Player(backend.OwnID, 0, 0));
                    Player ownPlayer = ps[playerPos];
                    int xPosPlayer = ownPlayer.getXPosition();
                    int yPosPlayer = ownPlayer.getYPosition();

                    // Skips when the position is unchanged, so repeated updates without movement
                    // do not send a second command for the same step.
                    if (xPosPlayer != this.xPosPlayer || yPosPlayer != this.yPosPlayer || firstStep)
                    {

                        this.xPosPlayer = xPosPlayer;
                        this.yPosPlayer = yPosPlayer;

                        Mapcell playerCell = new Mapcell(xPosPlayer, yPosPlayer, new List<EMapcell>());
                        int maph = backend.GetMap().Height;
                        int mapw = backend.GetMap().Width;

                        int xLeft = xPosPlayer - 1;
                        int yLeft = yPosPlayer;
                        int xRight = xPosPlayer + 1;
                        int yRight = yPosPlayer;
                        int xTop = xPosPlayer;
                        int yTop = yPosPlayer - 1;
                        int xBottom = xPosPlayer;
                        int yBottom = yPosPlayer + 1;

                        // Neighbours are tried left, right, up, down, each only inside the map
                        // bounds; the first one equal to path[index] sends its command and
                        // advances index. E.g. a player at (3,5) with path[index] at (4,5) sends
                        // ask:mv:rgt. If the next cell is not adjacent, nothing is sent and index
                        // stays.
                        bool moved = false;

                        if (xLeft >= 0 && xLeft < mapw && yLeft >= 0 && yLeft < maph)
                        {
                            if (!moved)
                            {
                                Mapcell mapcellLeft = new Mapcell(xPosPlayer - 1, yPosPlayer, new List<EMapcell>());
                                if (path[index].Equals(mapcellLeft))
                                {
                                    client.sendCommand("ask:mv:lft");
                                    index++;
                                    moved = true;
                                }
                            }
                        }
                        if (xRight >= 0 && xRight < mapw && yRight >= 0 && yRight < maph)
                        {
                            if (!moved)
                            {
                                Mapcell mapcellRight = new Mapcell(xPosPlayer + 1, yPosPlayer, new List<EMapcell>());
                                if (path[index].Equals(mapcellRight))
                                {
                                    client.sendCommand("ask:mv:rgt");
                                    index++;
                                    moved = true;
                                }
                            }
                        }
                        if (xTop >= 0 && xTop < mapw && yTop >= 0 && yTop < maph)
                        {
                            if (!moved)
                            {
                                Mapcell mapcellUp = new Mapcell(xPosPlayer, yPosPlayer - 1, new List<EMapcell>());
                                if (path[index].Equals(mapcellUp))
                                {
                                    client.sendCommand("ask:mv:up");
                                    index++;
                                    moved = true;
                                }
                            }
                        }
                        if (xBottom >= 0 && xBottom < mapw && yBottom >= 0 && yBottom < maph)
                        {
                            if (!moved)
                            {
                                Mapcell mapcellDown = new Mapcell(xPosPlayer, yPosPlayer + 1, new List<EMapcell>());
                                if (path[index].Equals(mapcellDown))
                                {
                                    client.sendCommand("ask:mv:dwn");
                                    index++;
                                    moved = true;
                                }
                            }
                        }

                    }

                }
            }
            else if (keyPressed == true)
            {
                // With the path dropped, walking resumes only after setCoordinates supplies a new
                // path.
                path = null;
                index = 0;
                keyPressed = false;
                Console.WriteLine("Pathwalking aborted.");
            }

        }

        /// <summary>
        /// Restarts from the first cell of the new path; the last-seen position is kept, so the
        /// next move waits for a position change.
        /// </summary>
        public void setCoordinates(IMapcell[] newCoords)
        {
            path = newCoords;
            index = 0;
        }
    }
}
