using System;
using Informatik3.Buffer;
using Informatik3.Controller;
using Informatik3.DataHandling;
using Informatik3.Model;
using Informatik3.Model.Element;
using Informatik3.Pathfinding;
using System.Windows.Forms;

namespace Informatik3
{
    /// <summary>
    /// Diese Klasse ist der Client des Gesamtsystems.
    /// Die IP und der Port des Servers werden über ein Eingabefenster angegeben.
    /// </summary>
    public class Client
    {
        private IBuffer buffer;
        private IConnector connector;
        private IParser parser;
        private IBackend backend;
        private View.DefaultGui gui;
        System.Threading.Thread parseThread;
        private Pathfinding.Pathwalker pathwalker;

        /// <summary>
        /// Only the address dialog is shown, and it receives this client; every other field stays
        /// null until InitClient runs.
        /// </summary>
        public Client()
        {
            GUI_enter_IP ip_gui = new GUI_enter_IP(this);
            ip_gui.Show();
        }
        
        /// <summary>
        /// Initialisiert den Client mit den Übergebenen Werten
        /// </summary>
        /// <param name="ip">IP des Servers</param>
        /// <param name="port">Port des Servers</param>
        public void InitClient(String ip, int port)
        {
            try
            {
                // Holds at most 20 framed server messages between the receive thread and the parse
                // thread.
                buffer = new MsgBuffer(20);
                connector = new Connector(buffer);

                // Connecting comes first so that a refused connection raises SocketException
                // before the backend, parser or GUI are built.
                connector.ConnectToSRV(ip, port);
                backend = new Backend();
                parser = new Parser(backend, buffer, this);

                gui = new View.DefaultGui(backend, this);
                gui.Disposed += gui_Disposed;

                //ask for map data and other stuff
                sendCommand("get:myid");
                sendCommand("get:map");
                sendCommand("get:ents");

                //start the parsing stuff
                connector.ReceiveFromSRV();
                parseThread = new System.Threading.Thread(parser.StartParsing);
                Console.WriteLine("starting Thread to parse messages from the Buffer");
                parseThread.Start();
                /*
                * FAKE Nachrichten
                */
                gui.appendChatMessage("Test Player", "test Nachricht 1");

                //Show the GUI
                gui.Show();
                gui.Activate();
            } catch (System.Net.Sockets.SocketException)
            {
                MessageBox.Show("There seems to be no compatible server at the given IP and portnumber.", "Connection Error");
                Application.Exit();
            } catch (Exception)
            {
                MessageBox.Show("An error occurred while initializing the system.", "Error");
                Application.Exit();
            }
        }

        /// <summary>
        /// Stoppt alle Aktivitäten des Clients, falls sich das Programm schliessen soll
        /// </summary>
        private void gui_Disposed(Object sender, EventArgs e)
        {
            //Stop working or you got a real bad system usage
            parser.StopWorking = true;
            // StopWorking is set first so the parse loop can end. DisconnectSRV throws when no
            // connection is open, so it runs only while the socket still reports connected.
            if (connector.ServerCheckConnected())
            {
                connector.DisconnectSRV();
            }
            if (parseThread != null)
            {
                parseThread.Abort();
            }
            Application.Exit();
        }

        /// <summary>
        /// Aktuallisiert die GUI
        /// </summary>
        public void PaintGUI()
        {
            // Nothing is drawn until the map has arrived from the server.
            if (backend.GetMap() != null)
            {
                gui.updateAll();
            }
        }
        //So no one can write their hands on the gui... ^^
        public View.DefaultGui GUI
        {
            get
            {
                return gui;
            }
        }
		/// <summary>
		/// Sendet eine Nachricht an das Backend (nur Chat Nachricht als ask:say)
		/// </summary>
		/// <param name="message"></param>
		public void sendChat(String message)
		{
			connector.SendCmdToSRV("ask:say:" + message);
		}

		/// <summary>
		/// sendet einen Command an das Backend
		/// </summary>
		/// <param name="command"></param>
		public void sendCommand(String command)
        {
            connector.SendCmdToSRV(command);
        }

        /// <summary>
        /// sendet ein Key Event
        /// </summary>
        /// <param name="command"></param>
        public void sendKey(String command)
        {
            //cancel pathwalking because the user is using the keyboard
            if (pathwalker != null)
            {
                // Any key press cancels a running path walk before the move is sent.
                pathwalker.setKeyPressed(true);
            }

            // Only w, a, s and d map to moves; other keys send nothing, and a null command throws.
            if (command.Equals("a"))
            {
                connector.SendCmdToSRV("ask:mv:lft");
            }
            if (command.Equals("d"))
            {
                connector.SendCmdToSRV("ask:mv:rgt");
            }
            if (command.Equals("w"))
            {
                connector.SendCmdToSRV("ask:mv:up");
            }
            if (command.Equals("s"))
            {
                connector.SendCmdToSRV("ask:mv:dwn");
            }
        }
        
        /// <summary>
        /// Neue Chat Nachrichten an die GUI übergeben
        /// </summary>
        public void sendChatMessageToGUI()
        {
            ChatMessage newMessage = backend.GetChatMessage();
            if (newMessage != null)
            {
                gui.appendChatMessage(newMessage.Source, newMessage.Text);
            } //else we got no new message
        }
        
        public void goPathWithOwnPlayer(int xPosTo, int yPosTo)
        {
            try
            {
                // The own player is looked up with IndexOf on a Player built from OwnID alone. If
                // no element is equal, IndexOf gives -1, players[-1] throws, and the catch below
                // logs it.
                System.Collections.Generic.List<Player> players = backend.GetPlayers();

                //get player by ID
                int index = players.IndexOf(new Player(backend.OwnID, 0, 0));

                //get the player to go with
                Player playerToGoWith = players[index];


                int xPosFrom = playerToGoWith.getXPosition();
                int yPosFrom = playerToGoWith.getYPosition();

                // Start and target cells carry empty element lists; FindPath returns null when no
                // route exists.
                IMapcell[] path = Informatik3.Pathfinding.PathfindingDLL.FindPath(new Mapcell(xPosFrom, yPosFrom, new System.Collections.Generic.List<EMapcell>()), new Mapcell(xPosTo, yPosTo, new System.Collections.Generic.List<EMapcell>()), backend.GetMap());

                // A new Pathwalker replaces any previous one, so sendKey only cancels the latest
                // walk.
                if (path != null)
                {
                    //for testing
                    for (int i = 0; i < path.Length; i++)
                    {
                        IMapcell steppingMapcell = path[i];
                        Console.WriteLine("Step " + (i + 1) + " go to  x: " + steppingMapcell.getXPosition() + "  y: " + steppingMapcell.getYPosition());
                    }

                    //start pathwalker
                    pathwalker = new Informatik3.Pathfinding.Pathwalker(this, backend, path);
                }
                else
                {
                    Console.WriteLine("no Path found, check again for input coordinates.");
                }
            }
            catch (Exception)
            {
                Console.WriteLine("Error in go to, check input coordinates.");
            }
        }

        public void sendChallengeToGUI(int id, String type, bool accepted)
        {
            gui.displayChallenge(id, type, accepted);
        }

        public void sendStagHuntDecision(int decision)
        {
            // The decision is sent as its decimal text, e.g. 1 gives "ask:set:shunt:1".
            connector.SendCmdToSRV("ask:set:shunt:" + decision);
        }

        public void sendDragonFightDecision(int decision)
        {
            connector.SendCmdToSRV("ask:set:dragon:" + decision);
        }

        public void sendSkyrmishDecision(int decision)
        {
            connector.SendCmdToSRV("ask:set:skirm:" + decision);
        }

        public void askForChallenge(String chal)
        {
            // The challenge targets the player that the backend reports on the same map cell.
            connector.SendCmdToSRV("ask:chal:" + chal + ":" + backend.GetPlayerIdOnSameMapcell());
        }

        public void acceptChallenge(int id, String type, bool accepted)
        {
            if (!accepted)
            {
                // Type names map to protocol tokens SKIRMISH to skirm, DRAGON to dragon and
                // STAGHUNT to shunt; any other type sends nothing.
                switch (type)
                {
                    case "SKIRMISH":
                        connector.SendCmdToSRV("ask:chal:skirm:" + id);
                        break;
                    case "DRAGON":
                        connector.SendCmdToSRV("ask:chal:dragon:" + id);
                        break;
                    case "STAGHUNT":
                        connector.SendCmdToSRV("ask:chal:shunt:" + id);
                        break;
                }
            }
        }
    }
}
