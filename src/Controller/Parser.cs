using System;
using Informatik3.Model;
using System.Text.RegularExpressions;
using Informatik3.Model.Element;
using Informatik3.Buffer;
using System.Threading;

namespace Informatik3.Controller
{

/// <summary>
/// Represents a parser.
/// </summary>
    public class Parser: IParser
    {
                /// <summary>
        /// backend-instance for retrieving game information
        /// </summary>
        private IBackend backend;
        /// <summary>
        /// buffer-instance for getting messages from message-buffer
        /// </summary>
        private IBuffer msgBuffer;
        /// <summary>
        /// enum-Value for types of messages
        /// </summary>
        private EParseMsg msgType;

        /// <summary>
        /// Receives the GUI notifications (repaint, challenge and chat) after the model has
        /// changed.
        /// </summary>
        private Client client;
        /// <summary>
        /// boolean for stop the infinite-loop at StartParsing()
        /// </summary>
        private bool stopWorking;

        /// <summary>
        /// Attribute for stop the infinite-loop at StartParsing()
        /// </summary>
        public bool StopWorking
        {
        	get {return stopWorking;}
        	set {stopWorking = value;}
        }

        /// <summary>
        /// Gets the backend.
        /// </summary>
        /// <value>The Backend object.</value>
        public IBackend Backend
        {
        	get{return backend;}
        }

        /// <summary>
        /// Initialize an instance of the <see cref="Informatik3.Controller.Parser"/> class.
        /// </summary>
        /// <param name="backend">The backend object.</param>
		/// <param name="buffer">The buffer object.</param>
        /// <param name="client">The client object.</param>
        public Parser(IBackend backend, IBuffer buffer, Client client)
        {
            this.backend = backend;
			msgBuffer = buffer;
            this.client = client;
			// msgType stays NONE until the first message is parsed.
			msgType = EParseMsg.NONE;
        }

        /// <summary>
        /// Starts the parsing of strings in the MessageBuffer and sets the type of message (This function runs in an infinite-loop).
        /// </summary>
        public void StartParsing()
        {
            // Reset so the loop can run again after StopWorking was set. Setting StopWorking to
            // true ends the loop once the current message or sleep is done.
            stopWorking = false;
            while (!stopWorking)
            {


                // null here means the buffer was empty, not that an empty message arrived.
                string message = TakeMsg(msgBuffer);
                if (message != null)
                {
                    msgType = EParseMsg.NONE;  // Reset message type before parsing.
                    try
                    {
                        // Sub-parsers nest. An error in a single player block inside ParsePlayers
                        // or ParseEntities aborts the whole outer message, and the remaining
                        // blocks are not processed.
                        ParseServermes(message);
                    }
                    catch (Exception parseException)
                    {
                        // Skip the invalid message and go on with the next one.
                        Console.WriteLine(parseException.Message);
                    }
                }

                else
                {
                    // Let thread sleep if there is no message in the buffer.
                    Thread.Sleep(10);
                }
            }
        }
        /// <summary>
        /// Extract the msg from the MessageBuffer.
        /// </summary>
        /// <returns>The extracted message.</returns>
		/// <param name="buf">The message buffer.</param>
        private string TakeMsg(IBuffer buf)
        {
			string msg;
            // IsEmpty is checked first so ExtractMsg is only called when the buffer holds a
            // message.
            if (buf.IsEmpty())
                msg = null;
            else
                msg = buf.ExtractMsg();
			return msg;
        }

        /// <summary>
        /// Parses the servermessage.
        /// </summary>
        /// <param name="msg">The message.</param>
        private void ParseServermes(string msg)
        {
            // Line breaks are removed first so every pattern below can treat the message as one
            // continuous string. A "\r\n" inside a chat text is removed as well.
            msg = msg.Replace("\r\n", "");
            // The outer envelope is "begin:<n>" ... "end:<n>" with the same number at both ends.
            // Only this pattern is anchored to the start of the message.
            string pattern = @"^begin:[0-9]+";
            Match m = new Regex(pattern).Match(msg);
            // Drops the six characters of "begin:" and keeps the digits, e.g. "begin:42" gives
            // "42".
            string cmpString = m.ToString().Remove(0,6);

            // Both ends must carry the same number. A message cut short, or one with a different
            // trailer, fails here and is reported as incomplete.
            if (m.Success && msg.EndsWith("end:"+cmpString))
            {
                // "begin:" is two characters longer than "end:", so the trailer is the header
                // length minus 2. Example: in "begin:42begin:time123end:timeend:42", m.Length is 8
                // and removeLength is 6, which leaves "begin:time123end:time".
                int removeLength = m.Length-2;
                msg = msg.Remove(0, m.Length); //erase that part which was found by the regex backwards
                msg = msg.Remove(msg.Length - removeLength, removeLength);
                // msgType is set before each sub-parser runs because ParsePlayer and ParseDragon
                // read it to decide whether to store what they parse.
                if (msg.StartsWith("begin:upd"))
                {
                    msgType = EParseMsg.UPDATE;
                    ParseUpdate(msg);
                }
                else if (msg.StartsWith("begin:del"))
                {
                    msgType = EParseMsg.DELETE;
                    ParseDelete(msg);
                }
                else if (msg.StartsWith("begin:map"))
                {
                    msgType = EParseMsg.MAP;
                    ParseMap(msg);
                }
                else if (msg.StartsWith("begin:mes"))
                {
                    msgType = EParseMsg.MESSAGE;
                    ParseMessage(msg);
                }
                else if (msg.StartsWith("ans:"))
                {
                    msgType = EParseMsg.ANSWER;
                    ParseAnswer(msg);
                }
                else if (msg.StartsWith("begin:result"))
                {
                    msgType = EParseMsg.RESULT;
                    ParseResult(msg);
                }
                else if (msg.StartsWith("begin:challenge"))
                {
                    msgType = EParseMsg.CHALLENGE;
                    ParseChallenge(msg);
                }
                else if (msg.StartsWith("begin:player") && !msg.StartsWith("begin:players"))
                {
                    // "begin:player" is a prefix of "begin:players", so the condition above
                    // excludes the list form, which ParsePlayers handles further down.
                    msgType = EParseMsg.PLAYER;
                    ParsePlayer(msg);
                    // ParsePlayer has already stored the player under PLAYER, so the GUI is
                    // repainted only after the model holds it.
                    client.PaintGUI();
                }
                else if (msg.StartsWith("begin:yourid"))
                { 
                    msgType = EParseMsg.YOURID;
                    ParseYourid(msg);
                }
                else if (msg.StartsWith("begin:time"))
                {
                    msgType = EParseMsg.TIME;
                    ParseTime(msg);
                }
                else if (msg.StartsWith("begin:online"))
                {
                    msgType = EParseMsg.ONLINE;
                    ParseOnline(msg);
                }
                else if (msg.StartsWith("begin:ents"))
                {
                    msgType = EParseMsg.ENTITIES;
                    ParseEntities(msg);
                }
                else if (msg.StartsWith("begin:players"))
                {
                    msgType = EParseMsg.PLAYERS;
                    ParsePlayers(msg);
                }
                else if (msg.StartsWith("begin:server"))
                {
                    msgType = EParseMsg.SERVER;
                    ParseServer(msg);
                }

                else
                {
                    // The envelope was intact, but the inner tag matched none of the known kinds.
                    msgType = EParseMsg.INVALID_MESSAGE;
                    throw new Exception("servermessage has no valid content.");
                }

            }

            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("servermessage is not valid or incomplete.");
            }
        }

        /// <summary>
        /// Parses the server-information message from the server and checks the version value.
        /// The message-type ENUM is set to SERVER before this is called.
        /// </summary>
        /// <param name="msg">The received message.</param>
        private void ParseServer(string msg)
        {
            // begin:server message begin-markup
            // ver:.. version information of the server
            //  end:server end-markup     

            string pattern = @"begin:serverver:[0-9]+end:server";

            // The version is parsed only to check that it fits in an int, and its value is not
            // stored. A digit run larger than Int32.MaxValue throws OverflowException and is
            // reported as invalid content.
            if (new Regex(pattern).IsMatch(msg))
            {
                // After both replacements only the digits remain, e.g.
                // "begin:serverver:3end:server" gives "3".
                msg = msg.Replace("begin:serverver:", "");
                msg = msg.Replace("end:server", "");


                // Check if unique result message contains valid content.
                try
                {
                    int serverVersion = Int32.Parse(msg);
                }
                catch (Exception serverException)
                {
                    msgType = EParseMsg.INVALID_MESSAGE;
                    throw new Exception("server message has no valid content: " + serverException);
                }
            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("server message is not valid.");
            }
        }
                /// <summary>
        /// Parses the result message from the server and stores them into the model.
        /// The message-type ENUM is set to RESULT before this is called.
        /// </summary>
        /// <param name="msg">The received message.</param>
        private void ParseResult(string msg)
        {
            // round: .. =round
            // running: .. timetilldragonturns:
            // delay: .. timetilldragonresults
            // begin:opponents
            //  begin:opponent message begin-markup
            //  id:.. opponent id
            //  decision .. opponents decision
            //  points: .. points won from challenge
            //  total: .. total score
            //  end:opponent message end-markup
            //  begin:opponent message begin-markup
            //  id:.. opponent id
            //  decision: .. opponents decision
            //  points: .. points won from challenge
            //  total: .. total score
            //  end:opponent message end-markup
            // end:opponents
            // end:result

            string pattern = @"begin:resultround:[0-9]+running:(true|false)delay:[0-9]+begin:opponents.*end:opponentsend:result";

            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:result", "");
                msg = msg.Replace("end:result", "");

                // These indices split "round:3running:truedelay:500begin:opponents..." into its
                // fields. Each field runs up to the start of the next label.
                int indexOfRunning = msg.IndexOf("running:");
                int indexOfDelay = msg.IndexOf("delay:");
                int indexOfOpp = msg.IndexOf("begin:opponents");

                // Check if unique result message contains valid content.
                try
                {
                    int round = Int32.Parse(msg.Substring(0, indexOfRunning).Replace("round:", ""));
                    bool running = Boolean.Parse(msg.Substring(indexOfRunning, indexOfDelay - indexOfRunning).Replace("running:", ""));
                    int delay = Int32.Parse(msg.Substring(indexOfDelay, indexOfOpp - indexOfDelay).Replace("delay:", ""));

                    // Remove(0, 15) drops "begin:opponents", which is 15 characters long. That
                    // leaves the opponent blocks followed by the closing "end:opponents".
                    string opponents = msg.Substring(indexOfOpp, msg.Length - indexOfOpp).Remove(0, 15);

                    // Splitting at the last "begin:opponent" assumes exactly two opponent blocks.
                    // With only one, this first part is empty and ParseOpponent rejects it.
                    string opponentOne = opponents.Substring(0, opponents.LastIndexOf("begin:opponent"));

                    // The second block runs from the last "begin:opponent" to the end.
                    // "end:opponents" is removed so the block ends in "end:opponent", as
                    // ParseOpponent's pattern requires.
                    string opponentTwo = opponents.Substring(opponents.LastIndexOf("begin:opponent"), opponents.Length - opponents.LastIndexOf("begin:opponent")).Replace("end:opponents", "");

                    Opponent one = ParseOpponent(opponentOne);
                    Opponent two = ParseOpponent(opponentTwo);


                    // The Result constructor takes delay before running, which is not the order of
                    // the fields in the message.
                    Result result = new Result(round, delay, running, one, two);

                    backend.StoreResult(result);
                    client.PaintGUI();
                }
                catch (Exception resultException)
                {
                    msgType = EParseMsg.INVALID_MESSAGE;
                    // Concatenating the exception calls its ToString, so the inner message and
                    // stack trace end up in the text that StartParsing writes to the console.
                    throw new Exception("result message has no valid content: " + resultException);
                }
            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("result message is not valid.");
            }
        }

                /// <summary>
        /// Extract the opponent message and creates a new Opponent-instance.
        /// </summary>
        /// <returns>A new Opponent-instance..</returns>
        /// <param name="msg">The message containing opponent information.</param>

        private Opponent ParseOpponent(string msg)
        {
            Opponent opponent = null;

            // begin:opponent message begin-markup
            //  id: .. opponent id
            //  decision: .. opponents decision
            //  points: .. points won from challenge
            //  total: .. total score
            // end:opponent message end-markup


            string pattern = @"begin:opponentid:[0-9]+decision:.+points:[0-9]+total:[0-9]+end:opponent";

            // "decision:.+" accepts any text. The concrete decision value is checked later by
            // ParseDecision.
            if (new Regex(pattern).IsMatch(msg))
            {
                // After the markers are stripped, the fields are
                // "id:..decision:..points:..total:.." in this fixed order, which the index
                // arithmetic below relies on.
                msg = msg.Replace("begin:opponent", "");
                msg = msg.Replace("end:opponent", "");

                int indexOfDecision = msg.IndexOf("decision:");
                int indexOfPoint = msg.IndexOf("points:");
                int indexOfTotal = msg.IndexOf("total:");

                // Check if opponent message contains valid content.
                try
                {
                    int opponentId = Int32.Parse(msg.Substring(0, indexOfDecision).Replace("id:", ""));
                    EDecision decision = ParseDecision(msg.Substring(indexOfDecision, indexOfPoint - indexOfDecision).Replace("decision:", ""));
                    int points = Int32.Parse(msg.Substring(indexOfPoint, indexOfTotal - indexOfPoint).Replace("points:", ""));
                    int total = Int32.Parse(msg.Substring(indexOfTotal, msg.Length - indexOfTotal).Replace("total:", ""));

                    opponent = new Opponent(opponentId, decision, points, total);
                }
                catch (Exception opponentException)
                {
                    msgType = EParseMsg.INVALID_MESSAGE;
                    throw new Exception("opponent message has no valid content: " + opponentException);
                }
            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("opponent message is not valid.");
            }

            return opponent;
        }
        /// <summary>
        /// Parses the challenge message from the server and passes it to the client.
        /// The message-type ENUM is set to CHALLENGE before this is called.
        /// </summary>
        /// <param name="msg">The received message.</param>
        private void ParseChallenge(string msg)
        {
            // begin:challenge message begin-markup
            // id: .... challenge id
            // type: .. type of challenge
            // accepted: ... true if challenge is accepted by both players otherwise false
            // end:challenge message end-markup

            string pattern = @"begin:challengeid:[0-9]+type:(DRAGON|STAGHUNT|SKIRMISH)accepted:(true|false)end:challenge";

            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:challenge", "");
                msg = msg.Replace("end:challenge", "");

     
                int indexOfType = msg.IndexOf("type:");
    
                int indexOfAccepted = msg.IndexOf("accepted:");

                // Check if challenge message contains valid content.
                try
                {

                    int id = Int32.Parse(msg.Substring(0, indexOfType).Replace("id:", ""));

                    // type stays a string. The pattern limits it to DRAGON, STAGHUNT or SKIRMISH.
                    string type = msg.Substring(indexOfType, indexOfAccepted - indexOfType).Replace("type:", "");

                    bool accepted = Boolean.Parse(msg.Substring(indexOfAccepted, msg.Length - indexOfAccepted).Replace("accepted:", ""));

					// Nothing is stored in the backend. The parsed challenge goes directly to the
					// client.
					client.sendChallengeToGUI(id, type, accepted);
                }
                catch (Exception challengeException)
                {
                    msgType = EParseMsg.INVALID_MESSAGE;
                    throw new Exception("challenge message has no valid content: " + challengeException);
                }
            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("challenge message is not valid.");
            }

        }
                /// <summary>
        /// Creates a new dragon-instance by using the dragon-message information.
        /// </summary>
        /// <returns>A new dragon-instance.</returns>
        /// <param name="msg">The message containing dragon information.</param>
        private Dragon ParseDragon(string msg)
        {
            Dragon dragon = null;

            // begin:dragon message begin-markup
            // id: .. dragon id
            // type: .. entity type
            // busy: .. true if fight has started
            // description: .. entity description
            // x: .. x position on the map
            // y: .. y position on the map
            // end:dragon message end-markup


            string pattern = @"begin:dragonid:[0-9]+type:Dragonbusy:(true|false)desc:.*x:[0-9]+y:[0-9]+end:dragon";

            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:dragon", "");
                msg = msg.Replace("end:dragon", "");

                int indexOfType = msg.IndexOf("type:");
                int indexOfBusy = msg.IndexOf("busy:");
                int indexOfDesc = msg.IndexOf("desc:");
                // LastIndexOf is used for "x:" and "y:" because the free-text description before
                // them may itself contain these labels. The position fields follow the
                // description.
                int indexOfPosx = msg.LastIndexOf("x:");
                int indexOfPosy = msg.LastIndexOf("y:");

                // Check if dragon message contains valid content.
                try
                {
                    int dragonId = Int32.Parse(msg.Substring(0, indexOfType).Replace("id:", ""));
                    string type = msg.Substring(indexOfType, indexOfBusy - indexOfType).Replace("type:", "");
                    bool busy = Boolean.Parse(msg.Substring(indexOfBusy, indexOfDesc - indexOfBusy).Replace("busy:", ""));
                    // The description is everything between "desc:" and the last "x:", and it may
                    // be empty.
                    string description = msg.Substring(indexOfDesc, indexOfPosx - indexOfDesc).Replace("desc:", "");
                    int x = Int32.Parse(msg.Substring(indexOfPosx, indexOfPosy - indexOfPosx).Replace("x:", ""));
                    int y = Int32.Parse(msg.Substring(indexOfPosy, msg.Length - indexOfPosy).Replace("y:", ""));

                    if (!type.Equals("Dragon"))
                    {
                        throw new Exception("invalid 'type' value in dragon message.");
                    }


                    // busy and description are not constructor arguments, so they are set on the
                    // new instance afterwards.
                    dragon = new Dragon(dragonId, x, y);
                    dragon.busy = busy;
                    dragon.description = description;

                    // Only store dragon if he is not initial.
                    if(msgType.Equals (EParseMsg.ENTITIES))
                    	backend.StoreDragon(dragon);
                }
                catch (Exception dragonException)
                {
                    msgType = EParseMsg.INVALID_MESSAGE;
                    throw new Exception("dragon message content is invalid:\r\n" + dragonException);
                }
            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("dragon message is not valid.");
            }
            return dragon;
        }
        /// <summary>
        /// Creates a new player-instance by using the player-message information.
        /// </summary>
        /// <returns>A new player-instance.</returns>
        /// <param name="msg">The message containing player information.</param>
        private Player ParsePlayer(string msg)
        {
            Player player = null;

            // begin:player message begin-markup
            // id: .. player id
            // type: .. entity type
            // busy: .. true if fight has started
            // description: .. entity description
            // x: .. x position on the map
            // y: .. y position on the map
            // points: .. points of the player
            // end:player message end-markup

            string pattern = @"begin:playerid:[0-9]+type:Playerbusy:(true|false)desc:.*x:[0-9]+y:[0-9]+points:-?[0-9]+end:player";

            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:player", "");
                msg = msg.Replace("end:player", "");

                int indexOfType = msg.IndexOf("type:");
                int indexOfBusy = msg.IndexOf("busy:");
                int indexOfDesc = msg.IndexOf("desc:");
                // As in ParseDragon, the last "x:" and "y:" are taken, so a description containing
                // them does not shift the position fields.
                int indexOfPosx = msg.LastIndexOf("x:");
                int indexOfPosy = msg.LastIndexOf("y:");
                // Here "points:" follows "y:", so the y field ends where points begins.
                int indexOfPoints = msg.IndexOf("points:");

                // Check if player message contains valid content.
                try
                {
                    int playerId = Int32.Parse(msg.Substring(0, indexOfType).Replace("id:", ""));
                    string type = msg.Substring(indexOfType, indexOfBusy - indexOfType).Replace("type:", "");
                    bool busy = Boolean.Parse(msg.Substring(indexOfBusy, indexOfDesc - indexOfBusy).Replace("busy:", ""));
                    string description = msg.Substring(indexOfDesc, indexOfPosx - indexOfDesc).Replace("desc:", "");
                    int x = Int32.Parse(msg.Substring(indexOfPosx, indexOfPosy - indexOfPosx).Replace("x:", ""));
                    int y = Int32.Parse(msg.Substring(indexOfPosy, indexOfPoints - indexOfPosy).Replace("y:", ""));
                    // Unlike the other numeric fields, points may be negative, as "-?" in the
                    // pattern allows.
                    int points = Int32.Parse(msg.Substring(indexOfPoints, msg.Length - indexOfPoints).Replace("points:", ""));

                    if (!type.Equals("Player"))
                    {
                        throw new Exception("invalid 'type' value in player message.");
                    }

                    // Under UPDATE, DELETE and PLAYERS the player is only returned. The caller
                    // then decides whether to update, remove or bulk-store it.
                    player = new Player(playerId, x, y);
                    player.Busy = busy;
                    player.Description = description;
                    player.Points = points;

                    // Only store player if he is not initial.
                    if (msgType.Equals(EParseMsg.PLAYER) || msgType.Equals(EParseMsg.ENTITIES))
                    	backend.StorePlayer(player);
                }
                catch (Exception playerException)
                {
                    msgType = EParseMsg.INVALID_MESSAGE;
                    throw new Exception("dragon message content is invalid:\r\n " + playerException);
                }

            }

            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("Player message is not valid.");
            }

            return player;
        }

        /// <summary>
        /// Parses a list of player blocks and stores them together. Because msgType is PLAYERS
        /// here, ParsePlayer does not store any single player itself.
        /// </summary>
        private System.Collections.Generic.List<Player> ParsePlayers(string msg){
        	System.Collections.Generic.List<Player> players = null;

			// begin:players message begin-markup
			//  begin:player message begin-markup
			//  id: .. player id
			//  type: .. entity type
			//  busy: .. true if fight has started
			//  description: .. entity description
			//  x: .. x position on the map
			//  y: .. y position on the map
			//  points: .. points of the player
			//  end:player message end-markup
			//  begin:player message begin-markup
			//  id: .. player id
			//  type: .. entity type
			//  busy: .. true if fight has started
			//  description: .. entity description
			//  x: .. x position on the map
			//  y: .. y position on the map
			//  points: .. points of the player
			//  end:player message end-markup
			// end:players message end-markup

        	string pattern = @"begin:players(begin:player.+end:player)+end:players";

            if (new Regex(pattern).IsMatch(msg))
            {
                // The list markers are removed first so that every remaining "end:player" closes a
                // single block.
                msg = msg.Replace("begin:players", "");
                msg = msg.Replace("end:players", "");

				players = new System.Collections.Generic.List<Player>();

				Player player;

				// Each pass takes the text up to and including the next "end:player" (10
				// characters), parses it and cuts it off. Two blocks in a row give two passes.
				for (int endPlayerIndex = msg.IndexOf("end:player"); endPlayerIndex >= 0; endPlayerIndex = msg.IndexOf("end:player"))
				{
					player = ParsePlayer(msg.Substring(0, endPlayerIndex + 10));
					if(player != null)
						players.Add(player);
					msg = msg.Remove(0, endPlayerIndex + 10);
				}

				if(players.Count > 0 && msgType.Equals (EParseMsg.PLAYERS))
				{
					// Only store players if they are not initial.
					backend.StorePlayers(players);
					client.PaintGUI();
				}
            }            
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("players message is not valid.");
            }

			return players;
        }
                /// <summary>
        /// Parses the entities message from the server and stores the entities into the model.
        /// The message-type ENUM is set to ENTITIES before this is called.
        /// </summary>
        /// <param name="msg">The received message.</param>
        private void ParseEntities(string msg)
        {
            //
            // begin:ents message begin-markup
            //  begin:player message begin-markup
            //  id: .. player id
            //  type: .. entity type
            //  busy: .. true if fight has started
            //  description: .. entity description
            //  x: .. x position on the map
            //  y: .. y position on the map
            //  points: .. points of the player
            //  end:player message end-markup
            //  begin:player message begin-markup
            //  id: .. player id
            //  type: .. entity type
            //  busy: .. true if fight has started
            //  description: .. entity description
            //  x: .. x position on the map
            //  y: .. y position on the map
            //  points: .. points of the player
            //  end:player message end-markup
            // end:ents message end-markup


            string pattern = @"begin:ents(begin:player.+end:player|begin:dragon.+end:dragon)*end:ents";


            // The pattern uses "*", so an empty "begin:entsend:ents" is accepted and only repaints
            // the GUI.
            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:ents", "");
                msg = msg.Replace("end:ents", "");


                // Each pass removes exactly one block from the front, so msg must start with
                // "begin:player" or "begin:dragon" on every pass.
                while (msg.Length > 0)
                {
                    if (msg.StartsWith("begin:player"))
                    {
                        // 10 is the length of "end:player". The same holds for "end:dragon" below.
                        int playerEndIndex = msg.IndexOf("end:player")+10;
                        Player player = ParsePlayer(msg.Substring(0, playerEndIndex));
                        msg = msg.Remove(0,playerEndIndex);
                        backend.StorePlayer(player);
                    }
                    else if (msg.StartsWith("begin:dragon"))
                    {
                        int dragonEndIndex = msg.IndexOf("end:dragon")+10;
                        Dragon dragon = ParseDragon(msg.Substring(0, dragonEndIndex));
                        msg = msg.Remove(0, dragonEndIndex );
                        backend.StoreDragon(dragon);
                    }
                    
                }
                client.PaintGUI();
            }

            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("entities message is not valid.");
            }
        }
                /// <summary>
        /// Creates a new Mapcell-instance by using the mapcell-message information.
        /// </summary>
        /// <returns>A new Mapcell-instance.</returns>
        /// <param name="msg">The message containing mapcell information.</param>
        private IMapcell ParseMapcell(string msg)
        {
            IMapcell mapcell = null;

            // begin:cell message begin-markup
            // row: .. row on the map
            // col: .. col on the map
            // begin:props
            //  prop: .. property value of the mapcell, optional (switch to order property)
            //  prop: .. property value of the mapcell, optional (switch to order property)
            //  prop: .. property value of the mapcell, optional (switch to order property)
            // end:props
            // end:cell message end-markup
            // Properties can be "WALKABLE, FOREST, WATER, WALL, HUNTABLE"
            // Example: begin:cellrow:1col:2begin:propsWALKABLEWATERend:propsend:cell


            string pattern = @"begin:cellrow:[0-9]+col:[0-9]+begin:props(WALKABLE|WALL|FOREST|WATER|HUNTABLE){0,3}end:propsend:cell";

            // Zero to three property names follow each other with no separator, so a cell may have
            // no properties at all.
            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:cell", "");
                msg = msg.Replace("end:cell", "");

                int indexOfCol = msg.IndexOf("col:");
                // Only the first "begin:props" is used. The property names follow it directly.
                int indexOfProps = msg.IndexOf("begin:props");

                // Check if mapcell message contains valid content.
                try
                {
                    int row = Int32.Parse(msg.Substring(0, indexOfCol).Replace("row:", ""));
                    int col = Int32.Parse(msg.Substring(indexOfCol, indexOfProps - indexOfCol).Replace("col:", ""));
                    // 11 is the length of "begin:props" and 9 the length of "end:props". Example:
                    // "row:1col:2begin:propsWALKABLEWATERend:props" has length 43 and indexOfProps
                    // 10, so the substring starts at 21 with length 43 - 10 - 11 - 9 = 13, which
                    // gives "WALKABLEWATER".
                    string property = msg.Substring(indexOfProps + 11, msg.Length - indexOfProps - 11 - 9);
                    System.Collections.Generic.List<EMapcell> properties = ParseProperty(property);

                    mapcell = new Mapcell(row, col, properties);

                }

                catch (Exception mapcellException)
                {
                    msgType = EParseMsg.INVALID_MESSAGE;
                    throw new Exception("mapcell message is not valid: " + mapcellException);
                }
            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("mapcell message is not valid.");
            }

            return mapcell;
        }
                /// <summary>
        /// Parses the map message and stores them into the backend.
        /// </summary>
        /// <param name="msg">The message containing informations about the map.</param>
        private void ParseMap(string msg)
        {
            // begin:map message begin-markup
            // width: width of the map in mapcells
            // height: height of the map in mapcells
            // begin:cells
            //  begin:cell message begin-markup
            //  row: .. row on the map
            //  col: .. col on the map
            //  begin:props
            //   prop: .. property value of the mapcell, optional (switch to order property)
            //   prop: .. property value of the mapcell, optional (switch to order property)
            //   prop: .. property value of the mapcell, optional (switch to order property)
            //  end:props
            //  end:cell message end-markup
            // end:cells
            // end:map message end-markup

            string pattern = @"begin:mapwidth:[0-9]+height:[0-9]+begin:cells(begin:cell.+end:cell)+end:cellsend:map";

            if (new Regex(pattern).IsMatch(msg))
            {

                msg = msg.Replace("begin:map", "");
                msg = msg.Replace("end:map", "");

                int indexOfHeight = msg.IndexOf("height:");
                int indexOfCells = msg.IndexOf("begin:cells");

                // Check if map message contains valid content.
                try
                {
                    int width = Int32.Parse(msg.Substring(0, indexOfHeight).Replace("width:", ""));
                    int height = Int32.Parse(msg.Substring(indexOfHeight, indexOfCells - indexOfHeight).Replace("height:", ""));

                    var cells = new System.Collections.Generic.List<IMapcell>();

                    // Takes everything from "begin:cells" on. "end:map" was already removed, so
                    // only the cells and their list markers remain.
                    string tmpCells = msg.Substring(indexOfCells, msg.Length - indexOfCells);
                    tmpCells = tmpCells.Replace("begin:cells", "");
                    tmpCells = tmpCells.Replace("end:cells", "");
                    // "end:cells" is already gone, so the first "end:cell" closes the first cell.
                    // Each pass cuts that cell, including its 8-character end marker, from the
                    // front until nothing is left.
                    while (tmpCells.Length > 0)
                    {
                        int endMapcellIndex = tmpCells.IndexOf("end:cell") + 8;

                        IMapcell mapcell = ParseMapcell(tmpCells.Substring(0, endMapcellIndex));
                        cells.Add(mapcell);
                        tmpCells = tmpCells.Remove(0, endMapcellIndex);
                    }
                    Map map = new Map(width, height, cells);
                    backend.StoreMap(map);
                    client.PaintGUI();

                }
                catch (Exception mapException)
                {
                    throw new Exception("map message content is not valid: " + mapException);
                }
                
            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("map message is not valid.");
            }
        }

        /// <summary>
        /// Parses the chat message from the server and stores them into the model.
        /// The message-type ENUM is set to MESSAGE before this is called.
        /// </summary>
        /// <param name="msg">The received message.</param>
        private void ParseMessage(string msg)
        {
            // begin:mes message begin-markup
            //  srcid: .. id of the message sender
            //  src: .. name of the message sender
            //  txt: .. actual message
            // end:mes message end-markup

            string pattern = @"begin:messrcid:(|-)[0-9]+src:.*txt:.*end:mes";

            // srcid may carry a leading minus sign, and src and txt may both be empty.
            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:mes", "");
                msg = msg.Replace("end:mes", "");

                // "srcid:" does not contain "src:", so IndexOf finds the sender-name label and not
                // the id label.
                int indexOfSrc = msg.IndexOf("src:");
                int indexOfTxt = msg.IndexOf("txt:");

                // Check if message message contains valid content.
                try
                {

                    int srcid = Int32.Parse(msg.Substring(0, indexOfSrc).Replace("srcid:", ""));
                    string src = msg.Substring(indexOfSrc, indexOfTxt - indexOfSrc).Replace("src:", "");
                    string txt = msg.Substring(indexOfTxt, msg.Length - indexOfTxt).Replace("txt:", "");

                    ChatMessage cm = new ChatMessage(srcid, src, txt);
                    backend.AddChatMessage(cm);
                    client.sendChatMessageToGUI();

                }
                catch (Exception messageException)
                {
                    msgType = EParseMsg.INVALID_MESSAGE;
                    throw new Exception("message message has no valid content: " + messageException);
                }
            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("message is not valid.");
            }

        }

        /// <summary>
        /// Parses the update message from the server and stores them into the model.
        /// The message-type ENUM is set to UPDATE before this is called.
        /// </summary>
        /// <param name="msg">The received message.</param>
        private void ParseUpdate(string msg)
        {
            //
            // begin:upd message begin-markup
            // begin:player message begin-markup
            //  id: .. player id
            //  type: .. entity type
            //  busy: .. true if fight has started
            //  description: .. entity description
            //  x: .. x position on the map
            //  y: .. y position on the map
            //  points: .. points of the player
            // end:player message end-markup
            // begin:dragon message begin-markup
            //  id: .. dragon id
            //  type: .. entity type
            //  busy: .. true if fight has started
            //  description: .. entity description
            //  x: .. x position on the map
            //  y: .. y position on the map
            // end:dragon message end-markup
            // begin:cell message begin-markup
            //  row: .. row on the map
            //  col: .. col on the map
            //  begin:props message begin-markup
            //   prop: .. property value of the mapcell, optional (switch to order property)
            //   prop: .. property value of the mapcell, optional (switch to order property)
            //   prop: .. property value of the mapcell, optional (switch to order property)
            //  end:props message end-markup
            // end:cell message end-markup
            // end:upd message end-markup


            string pattern = @"begin:upd(begin:player.+end:player|begin:dragon.+end:dragon|begin:cell.+end:cell)end:upd";

            // An update carries exactly one player, dragon or cell.
            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:upd", "");
                msg = msg.Replace("end:upd", "");

                // msgType is UPDATE, so ParsePlayer and ParseDragon only build the object. The
                // backend is changed by the Update calls here.
                if (msg.StartsWith("begin:player"))
                {
                    Player player = ParsePlayer(msg);
                    backend.UpdatePlayer(player);
                    client.PaintGUI();
                }
                else if (msg.StartsWith("begin:dragon"))
                {
                    Dragon dragon = ParseDragon(msg);
                    backend.UpdateDragon(dragon);
                    client.PaintGUI();
                }
                else
                {
                    // Anything that is neither a player nor a dragon is treated as a cell, and
                    // ParseMapcell throws if it is not one.
                    IMapcell mapcell = ParseMapcell(msg);
                    backend.UpdateMapcell(mapcell);
                    client.PaintGUI();
                }
            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("update message is not valid.");
            }
        }

        /// <summary>
        /// Parses the delete message from the server and removes the entity from the model.
        /// The message-type ENUM is set to DELETE before this is called.
        /// </summary>
        /// <param name="msg">The received message.</param>
        private void ParseDelete(string msg)
        {
            // begin:del message begin-markup
            // begin:dragon message begin-markup
            //  id: .. dragon id
            //  type:.. entity type
            //  busy: .. true if fight has started
            //  description: .. entity description
            //  x: .. x position on the map
            //  y: .. y position on the map
            // end:dragon message end-markup
            // begin:player message begin-markup
            //  id: .. player id
            //  type: .. entity type
            //  busy: .. true if fight has started
            //  description: .. entity description
            //  x: .. x position on the map
            //  y: .. y position on the map
            //  points: .. points of the player
            // end:player message end-markup
            // end:del message end-markup

            string pattern = @"begin:del(begin:dragon.+end:dragon|begin:player.+end:player)end:del";

            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:del", "");
                msg = msg.Replace("end:del", "");

                // As in ParseUpdate, parsing under DELETE stores nothing. The parsed object is
                // only passed on to be removed.
                if (msg.StartsWith("begin:dragon"))
                {
                    Dragon dragon = ParseDragon(msg);
                    backend.RemoveDragon(dragon);
                }
                else
                {
                    Player player = ParsePlayer(msg);
                    backend.RemovePlayer(player);
                }
                client.PaintGUI();


            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("delete message ist not valid.");
            }
        }

                /// <summary>
        /// Gets the answer message from the server and prints the corresponding output.
        /// The message-type ENUM is set to ANSWER before this is called.
        /// </summary>
        /// <param name="msg">The reseived answer message.</param>
        private void ParseAnswer(string msg)
        {
            //ans:ok ans:no ans:invalid ans:unknown:... ans:bye

            string pattern = @"ans:(ok|no|invalid|(unknown:[a-zA-Z]*))";

            if (new Regex(pattern).IsMatch(msg))
            {
                // Only the prefix is removed, so "unknown:..." keeps its suffix for the default
                // case.
                msg = msg.Replace("ans:", "");

                string ascii_art = null;

                // Matching is exact, so "ok", "no" or "invalid" followed by any further text falls
                // to the default case.
                switch (msg)
                {
                    case "ok":
                        ascii_art = @"      __             
     /\ \            
  ___\ \ \/'\        
 / __`\ \ , <        
/\ \L\ \ \ \\`\   __ 
\ \____/\ \_\ \_\/\_\
 \/___/  \/_/\/_/\/_/";
                        break;

                    case "no":
                        ascii_art = @"              __     
             /\ \    
  ___     ___\ \ \   
/' _ `\  / __`\ \ \  
/\ \/\ \/\ \L\ \ \_\ 
\ \_\ \_\ \____/\/\_\
 \/_/\/_/\/___/  \/_/";
                        break;

                    case "invalid":
                        ascii_art = @"                              ___            __  __     
 __                          /\_ \    __    /\ \/\ \    
/\_\    ___   __  __     __  \//\ \  /\_\   \_\ \ \ \   
\/\ \ /' _ `\/\ \/\ \  /'__`\  \ \ \ \/\ \  /'_` \ \ \  
 \ \ \/\ \/\ \ \ \_/ |/\ \L\.\_ \_\ \_\ \ \/\ \L\ \ \_\ 
  \ \_\ \_\ \_\ \___/ \ \__/.\_\/\____\\ \_\ \___,_\/\_\
   \/_/\/_/\/_/\/__/   \/__/\/_/\/____/ \/_/\/__,_ /\/_/";
                        break;

                    // The default case covers "unknown:" plus the name that follows it, which is
                    // printed below the art.
                    default:
                        ascii_art = @"               __                                                 
              /\ \                                                
 __  __    ___\ \ \/'\     ___     ___   __  __  __    ___   __   
/\ \/\ \ /' _ `\ \ , <   /' _ `\  / __`\/\ \/\ \/\ \ /' _ `\/\_\  
\ \ \_\ \/\ \/\ \ \ \\`\ /\ \/\ \/\ \L\ \ \ \_/ \_/ \/\ \/\ \/_/_ 
 \ \____/\ \_\ \_\ \_\ \_\ \_\ \_\ \____/\ \___x___/'\ \_\ \_\/\_\
  \/___/  \/_/\/_/\/_/\/_/\/_/\/_/\/___/  \/__//__/   \/_/\/_/\/_/
" + msg.Replace("unknown:","");
                        break;
                }

                System.Console.WriteLine(ascii_art);

            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("answer message is not valid.");
            }
        }
                /// <summary>
        /// Gets the yourid message from the server and stores the own player id into the backend-model.
        /// The message-type ENUM is set to YOURID before this is called.
        /// </summary>
        /// <param name="msg">The received yourid message.</param>
        private void ParseYourid(string msg)
        {
            // The id follows the tag directly, without a label.
            string pattern = @"begin:yourid[0-9]+end:yourid";

            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:yourid", "");
                msg = msg.Replace("end:yourid", "");


                try
                {
                    int ownid = Int32.Parse(msg);
                    backend.OwnID = ownid;
                }
                catch (Exception youridException)
                {
                    msgType = EParseMsg.INVALID_MESSAGE;
                    throw new Exception("yourid message has no valid content: " + youridException);
                }
            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("yourid message is not valid.");
            }

        }
                /// <summary>
        /// Parses the time-message from the server and stores the time-information into the backend.
        /// The message-type ENUM is set to TIME before this is called.
        /// </summary>
        /// <param name="msg">The received time-message.</param>
        private void ParseTime(string msg)
        {
            string pattern = @"begin:time[0-9]+end:time";

            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:time", "");
                msg = msg.Replace("end:time", "");

                try
                {
                    // Int64 accepts values beyond the int range. A digit run too long even for
                    // Int64 is reported as an invalid time.
                    long time = Int64.Parse(msg);
                    backend.ServerTime = time;
                    client.PaintGUI();

                }
                catch (Exception timeException)
                {
                    msgType = EParseMsg.INVALID_MESSAGE;
                    throw new Exception("Invalid value for server time:\n\r" + timeException);
                }
            }

            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("time message is not valid.");
            }
        }
                /// <summary>
        /// Parses the online message from the server and sets the online-player information into the backend.
        /// The message-type ENUM is set to ONLINE before this is called.
        /// </summary>
        /// <param name="msg">The received online message.</param>
        private void ParseOnline(string msg)
        {
            string pattern = @"begin:online[0-9]+end:online";

            if (new Regex(pattern).IsMatch(msg))
            {
                msg = msg.Replace("begin:online", "");
                msg = msg.Replace("end:online", "");


                try
                {
                    int online = Int32.Parse(msg);
                    backend.PlayersOnline = online;
                    client.PaintGUI();

                }
                catch (Exception onlineException)
                {
                    msgType = EParseMsg.INVALID_MESSAGE;
                    throw new Exception("online message has no valid content: " + onlineException);
                }
            }

            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("online message is not valid.");
            }
        }
                /// <summary>
        /// Parses a String and returns the corresponding Decision-instance.
        /// </summary>
        /// <returns>The corresponding Decision-Instance.</returns>  
        /// <param name="msg">The string containing the Decision.</param>
        private EDecision ParseDecision(string msg)
        {
            // NONE is returned when the switch finds no exact name.
            EDecision decision = EDecision.NONE;

            string pattern = @"FIGHT|REST|STAG|BUNNY|SWORD|ALCHEMY|MAGIC";


            // The pattern is not anchored, so a string that merely contains one of the names
            // passes it. Such a string matches no case below, and NONE is returned.
            if (new Regex(pattern).IsMatch(msg))
            {
                switch (msg)
                {
                    case "FIGHT":
                        decision = EDecision.FIGHT;
                        break;
                    case "REST":
                        decision = EDecision.REST;
                        break;
                    case "STAG":
                        decision = EDecision.STAG;
                        break;
                    case "BUNNY":
                        decision = EDecision.BUNNY;
                        break;
                    case "SWORD":
                        decision = EDecision.SWORD;
                        break;
                    case "ALCHEMY":
                        decision = EDecision.ALCHEMY;
                        break;
                    case "MAGIC":
                        decision = EDecision.MAGIC;
                        break;
                }
            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("decision message is invalid.");
            }

            return decision;
        }

        /// <summary>
        /// Parses the specified msg and returns the properties.
        /// </summary>
        /// <returns>The property in form of a List with EMapcell-values.</returns>
        /// <param name="msg">The message containing the properties.</param>

        private System.Collections.Generic.List<EMapcell> ParseProperty(string msg)
        {
            System.Collections.Generic.List<EMapcell> property = null;

            string pattern = @"((WALKABLE|WALL|FOREST|WATER|HUNTABLE){0,3})";

            if (new Regex(pattern).IsMatch(msg))
            {
                property = new System.Collections.Generic.List<EMapcell>();

                // The list is built in the fixed order WALKABLE, WALL, FOREST, WATER, HUNTABLE,
                // whatever the order in the message. A name sent twice is added once. "WALKABLE"
                // does not contain "WALL", so those two checks do not overlap.
                if (msg.Contains("WALKABLE"))
                {
                    property.Add(EMapcell.WALKABLE);
                }
                if (msg.Contains("WALL"))
                {
                    property.Add(EMapcell.WALL);
                }
                if (msg.Contains("FOREST"))
                {
                    property.Add(EMapcell.FOREST);
                }
                if (msg.Contains("WATER"))
                {
                    property.Add(EMapcell.WATER);
                }
                if (msg.Contains("HUNTABLE"))
                {
                    property.Add(EMapcell.HUNTABLE);
                }

            }
            else
            {
                msgType = EParseMsg.INVALID_MESSAGE;
                throw new Exception("property message is not valid.");
            }

            return property;
        }



    }


}
