/*
 * End-to-end tests of the client. Each test builds a ClientHarness, which creates the client and
 * its address window on the shared UI thread, connects it to a FakeServer listening on a loopback
 * port, and then plays the server's side line by line. The server sends framed protocol messages
 * and reads what the client writes back. Assertions run on the UI thread against the window's
 * meshes, lists and labels, or against the backend read by reflection. WaitFor polls them there,
 * because the client handles server frames asynchronously. Each harness closes every open form on
 * dispose, so one test's windows do not leak into the next.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Informatik3.Model.Element;
using Xunit;

namespace Informatik3.Tests
{
    /// <summary>
    /// The jobs of shared/JOBS.md, each through the client as Program.Main joins it, against a FakeServer.
    /// </summary>
    public class ClientTests
    {
        /// <summary>
        /// Column x=1 is a wall in rows 0 and 1, so a walk between (0,0) and (2,0) has to go down
        /// to row 2, round the wall and back up. FakeServer.Map turns each '.' into a WALKABLE cell
        /// and each '#' into a WALL cell.
        /// </summary>
        private static readonly string[] Map3x3 = { ".#.", ".#.", "..." };

        [Fact]
        public void StartRefusesABadPortThenConnectsAndOpensTheMainWindow()
        {
            using (ClientHarness h = new ClientHarness())
            {
                h.Ui(() =>
                {
                    // "port" fails Int32.TryParse, so connectButton_Click writes its message and
                    // returns before Close or InitClient run.
                    h.AddressWindow.portBox.Text = "port";
                    h.AddressWindow.connectButton.PerformClick();
                });
                Assert.NotEmpty(h.Ui(() => h.AddressWindow.messageLabel.Text));
                Assert.Null(h.Client.GUI);

                // Connect types the FakeServer's real port and clicks again. The window then
                // closes with connecting set, so its FormClosed handler skips Application.Exit and
                // AddressWindow is no longer found among the open forms.
                h.Connect();
                Assert.True(h.Ui(() => h.Gui.Visible));
                Assert.Null(h.AddressWindow);
            }
        }

        [Fact]
        public void ClosingTheMainWindowDisconnectsAndEndsTheProgram()
        {
            using (ClientHarness h = new ClientHarness())
            {
                h.Connect();
                h.Ui(() => h.Gui.Close());
                // Ended compares UiThread.Ends with its value when the harness was built. It turns
                // true only once the program ended Application.Run, and the null line shows the
                // client closed its socket.
                h.WaitFor(h.Ended);
                Assert.Null(h.Server.ReadLine());
            }
        }

        [Fact]
        public void WorldLoadsIntoTheWindowEvenWhenAFrameArrivesInParts()
        {
            using (ClientHarness h = new ClientHarness())
            {
                h.Connect();
                h.Server.Send("begin:yourid", "7", "end:yourid");
                // The yourid frame above took number 1, so this map frame is numbered 2.
                string map = h.Server.Frame(FakeServer.Map("#~F", "H.."));
                // The first 100 characters stop inside the "end:props" line of the first cell:
                // "begin:2" through "WALL" with their line ends are 97 characters. The client must
                // keep this part until the rest arrives, and the sleep keeps the two writes apart.
                h.Server.Write(map.Substring(0, 100));
                System.Threading.Thread.Sleep(100);
                h.Server.Write(map.Substring(100));
                h.Server.Send(FakeServer.Wrap("ents", FakeServer.Player(7, 1, 1), FakeServer.Player(8, 2, 1), FakeServer.Dragon(9, 0, 1)));
                h.WaitFor(() => h.Gui.entityMeshes.Length == 3);

                Color[] colours = h.Ui(() => h.Gui.cellMeshes.OrderBy(c => c.YPosition).ThenBy(c => c.XPosition).Select(c => c.Material.Diffuse).ToArray());
                // Map "#~F","H.." has 2 rows of 3, so six cells. Sorted by Y then X, their colours
                // belong to '#', '~', 'F', 'H', '.', '.'.
                Assert.Equal(6, colours.Length);
                // The first five kinds must each have their own colour, while the two plain
                // walkable cells at (1,1) and (2,1) share one.
                Assert.Equal(5, colours.Take(5).Distinct().Count());
                Assert.Equal(colours[4], colours[5]);
                var entities = h.Ui(() => h.Gui.entityMeshes.ToDictionary(e => e.ObjectId));
                Assert.Equal(new[] { 1, 1 }, new[] { entities[7].XPosition, entities[7].YPosition });
                // Player 8 was sent at x 2 and dragon 9 at x 0.
                Assert.Equal(new[] { 2, 0 }, new[] { entities[8].XPosition, entities[9].XPosition });
                Assert.NotEqual(entities[7].Material.Diffuse, entities[8].Material.Diffuse);
                Assert.Null(h.Ui(() => h.Gui.mapBox.Image));
            }
        }

        [Fact]
        public void KeyMovesTheOwnPlayerWhenTheServerAnswers()
        {
            using (ClientHarness h = new ClientHarness())
            {
                h.Load(FakeServer.Map(Map3x3), FakeServer.Player(7, 0, 1));
                // Player 7 starts at (0,1), so W asks the server to move up. The mesh only moves
                // to y 0 once the upd frame below has been handled.
                h.Ui(() => h.Gui.DefaultGui_KeyDown(null, new KeyEventArgs(Keys.W)));
                Assert.Equal("ask:mv:up", h.Server.ReadLine());
                h.Server.Send(FakeServer.Wrap("upd", FakeServer.Player(7, 0, 0)));
                h.WaitFor(() => h.Gui.entityMeshes[0].YPosition == 0);

                h.Ui(() => h.Gui.chatInput.Focus());
                // With the chat input focused, S must not be sent as a move. The next line the
                // server reads is the one for D, made after focus moved to infoList.
                h.Ui(() => h.Gui.DefaultGui_KeyDown(null, new KeyEventArgs(Keys.S)));
                h.Ui(() => h.Gui.infoList.Focus());
                h.Ui(() => h.Gui.DefaultGui_KeyDown(null, new KeyEventArgs(Keys.D)));
                Assert.Equal("ask:mv:rgt", h.Server.ReadLine());
            }
        }

        [Fact]
        public void ChatSendsNoBlankLineAndShowsWhatTheServerSends()
        {
            using (ClientHarness h = new ClientHarness())
            {
                h.Load(FakeServer.Map(Map3x3), FakeServer.Player(7, 0, 0));
                // A text of blanks only must send nothing, so the first line the server reads is
                // the one for "hallo".
                h.Ui(() => { h.Gui.chatInput.Text = "   "; h.Gui.sendChatInput(); });
                h.Ui(() => { h.Gui.chatInput.Text = "hallo"; h.Gui.sendChatInput(); });
                Assert.Equal("ask:say:hallo", h.Server.ReadLine());
                h.Server.Send("begin:mes", "srcid:8", "src:Bob", "txt:hallo", "end:mes");
                // A mes frame shows as "src: txt" in the chat log, here "Bob: hallo".
                h.WaitFor(() => h.Gui.chatLog.Text.Contains("Bob: hallo"));
            }
        }

        [Fact]
        public void WalkToACellGoesRoundTheWallStepByStepAndAKeyStopsIt()
        {
            using (ClientHarness h = new ClientHarness())
            {
                h.Load(FakeServer.Map(Map3x3), FakeServer.Player(7, 0, 0));
                h.Ui(() => h.Client.goPathWithOwnPlayer(2, 0));
                // From (0,0) to (2,0) the six cells go down x 0 to row 2, right along row 2, then
                // up x 2. The test answers each move with an upd at the new cell before it reads
                // the next move.
                int[][] steps = { new[] { 0, 1 }, new[] { 0, 2 }, new[] { 1, 2 }, new[] { 2, 2 }, new[] { 2, 1 }, new[] { 2, 0 } };
                string[] moves = { "ask:mv:dwn", "ask:mv:dwn", "ask:mv:rgt", "ask:mv:rgt", "ask:mv:up", "ask:mv:up" };
                for (int i = 0; i < steps.Length; i++)
                {
                    Assert.Equal(moves[i], h.Server.ReadLine());
                    h.Server.Send(FakeServer.Wrap("upd", FakeServer.Player(7, steps[i][0], steps[i][1])));
                }
                h.WaitFor(() => h.Backend.GetPlayers().Single().getYPosition() == 0);

                // The walk back starts with dwn from (2,0) to (2,1).
                h.Ui(() => h.Client.goPathWithOwnPlayer(0, 0));
                Assert.Equal("ask:mv:dwn", h.Server.ReadLine());
                // A key press during the walk sends its own move, here lft. After the upd for the
                // dwn step at (2,1), Silent expects no further move within 300 ms, so the key
                // ended the walk.
                h.Ui(() => h.Client.sendKey("a"));
                Assert.Equal("ask:mv:lft", h.Server.ReadLine());
                h.Server.Send(FakeServer.Wrap("upd", FakeServer.Player(7, 2, 1)));
                Assert.True(h.Server.Silent());
            }
        }

        [Fact]
        public void ChallengeGoesToThePlayerOnTheSameCellOrTellsThatThereIsNone()
        {
            using (ClientHarness h = new ClientHarness())
            {
                // Player 7 shares cell (2,2) with player 9 only, so the stag hunt challenge goes
                // to id 9 under its short name shunt.
                h.Load(FakeServer.Map(Map3x3), FakeServer.Player(7, 2, 2), FakeServer.Player(8, 0, 0), FakeServer.Player(9, 2, 2));
                h.Click("Stag hunt");
                Assert.Equal("ask:chal:shunt:9", h.Server.ReadLine());

                h.Server.Send(FakeServer.Wrap("upd", FakeServer.Player(9, 2, 1)));
                h.WaitFor(() => h.Gui.entityMeshes.Any(e => e.ObjectId == 9 && e.YPosition == 1));
                // After player 9 moved to (2,1), nobody shares player 7's cell. Skirmish must then
                // report this in statusLabel, and the main window must stay open.
                h.Click("Skirmish");
                Assert.NotEmpty(h.Ui(() => h.Gui.statusLabel.Text));
                Assert.True(h.Ui(() => h.Gui.Visible));
            }
        }

        [Fact]
        public void AcceptingAChallengeAnswersWithItsTypeForEachType()
        {
            using (ClientHarness h = new ClientHarness())
            {
                h.Load(FakeServer.Map(Map3x3), FakeServer.Player(7, 0, 0));
                // Each pair maps the type name in a challenge frame to the short name the client
                // must answer with in ask:chal.
                foreach (var pair in new[] { new[] { "SKIRMISH", "skirm" }, new[] { "STAGHUNT", "shunt" }, new[] { "DRAGON", "dragon" } })
                {
                    h.Server.Send("begin:challenge", "id:8", "type:" + pair[0], "accepted:false", "end:challenge");
                    h.WaitFor(() => h.Gui.challengePanel.Controls.Count > 0);
                    h.Click("Accept");
                    Assert.Equal("ask:chal:" + pair[1] + ":8", h.Server.ReadLine());
                    // The panel must be empty again after Accept. Otherwise the next round's
                    // WaitFor would pass on the old challenge.
                    Assert.Empty(h.Ui(() => h.Gui.challengePanel.Controls.Cast<Control>().ToArray()));
                }
            }
        }

        [Fact]
        public void DecisionOfAnAcceptedChallengeGoesOutForEachType()
        {
            using (ClientHarness h = new ClientHarness())
            {
                h.Load(FakeServer.Map(Map3x3), FakeServer.Player(7, 0, 0));
                // Each entry gives the type of an accepted challenge, the button to click and the
                // line expected. The decision is sent as the EDecision value cast to int, after
                // the short type name.
                foreach (var c in new[] { new[] { "STAGHUNT", "Stag", "ask:set:shunt:" + (int)EDecision.STAG }, new[] { "DRAGON", "Rest", "ask:set:dragon:" + (int)EDecision.REST }, new[] { "SKIRMISH", "Magic", "ask:set:skirm:" + (int)EDecision.MAGIC } })
                {
                    h.Server.Send("begin:challenge", "id:8", "type:" + c[0], "accepted:true", "end:challenge");
                    h.WaitFor(() => h.Gui.challengePanel.Controls.Count > 0);
                    h.Click(c[1]);
                    Assert.Equal(c[2], h.Server.ReadLine());
                }
            }
        }

        [Fact]
        public void ResultIsShownWithRoundDecisionsPointsAndTotals()
        {
            using (ClientHarness h = new ClientHarness())
            {
                h.Load(FakeServer.Map(Map3x3), FakeServer.Player(7, 0, 0));
                // A result frame carrying round 3 and two opponents, with each opponent's
                // decision, points of this round and total.
                h.Server.Send("begin:result", "round:3", "running:false", "delay:0", "begin:opponents",
                    "begin:opponent", "id:7", "decision:STAG", "points:4", "total:9", "end:opponent",
                    "begin:opponent", "id:8", "decision:BUNNY", "points:2", "total:5", "end:opponent", "end:opponents", "end:result");
                h.WaitFor(() => h.Gui.infoList.Items.Cast<string>().Any(l => l.Contains("round 3")));
                string info = h.Ui(() => string.Join("\n", h.Gui.infoList.Items.Cast<string>()));
                // Each opponent becomes an infoList line "id: DECISION, points points, total T".
                Assert.Contains("7: STAG, 4 points, total 9", info);
                Assert.Contains("8: BUNNY, 2 points, total 5", info);
            }
        }

        [Fact]
        public void ServerMessagesKeepTheBackendAndTheWindowInStep()
        {
            using (ClientHarness h = new ClientHarness())
            {
                // The world starts with player 7 at (0,0), player 8 at (1,2) and dragon 9 at
                // (2,2).
                h.Load(FakeServer.Map(Map3x3), FakeServer.Player(7, 0, 0), FakeServer.Player(8, 1, 2), FakeServer.Dragon(9, 2, 2));
                // The server version frame, the ans line and the unknown begin:foo frame are sent
                // between the updates. The later waits show the client reads on past them.
                h.Server.Send("begin:server", "ver:1", "end:server");
                h.Server.Send("ans:unknown:foo");
                h.Server.Send(FakeServer.Wrap("upd", FakeServer.Dragon(9, 2, 1)));
                // Cell (1,0) was a wall in Map3x3 and becomes WALKABLE. Cell (2,0) is sent with no
                // properties at all.
                h.Server.Send(FakeServer.Wrap("upd", FakeServer.Cell(1, 0, "WALKABLE")));
                h.Server.Send("begin:foo");
                h.Server.Send(FakeServer.Wrap("upd", FakeServer.Cell(2, 0)));
                h.Server.Send(FakeServer.Wrap("del", FakeServer.Player(8, 1, 2)));
                h.WaitFor(() => !h.Gui.entityMeshes.Any(e => e.ObjectId == 8));
                // A players frame adds players 10 and 11, and a bare player frame on its own adds
                // player 12.
                h.Server.Send(FakeServer.Wrap("players", FakeServer.Player(10, 2, 0), FakeServer.Player(11, 2, 1)));
                h.WaitFor(() => h.Gui.entityMeshes.Any(e => e.ObjectId == 11));
                h.Server.Send(FakeServer.Player(12, 0, 2));
                h.WaitFor(() => h.Gui.entityMeshes.Any(e => e.ObjectId == 12));
                h.Server.Send("begin:online", "3", "end:online");
                h.WaitFor(() => h.Gui.infoList.Items.Cast<string>().Contains("Online: 3"));
                h.Server.Send("begin:time", "123456", "end:time");
                h.WaitFor(() => h.Gui.infoList.Items.Cast<string>().Contains("Server time: 123456"));

                Assert.Equal(123456, h.Backend.ServerTime);
                Assert.Equal(3, h.Backend.PlayersOnline);
                // Player 8 was deleted, so the backend must hold 7, 10, 11 and 12 in this order.
                Assert.Equal(new[] { 7, 10, 11, 12 }, h.Backend.GetPlayers().Select(p => p.Id));
                Assert.Equal(1, h.Backend.GetDragons().Single().getYPosition());
                // The two map assertions expect tiles[0][1] and tiles[0][2] to be the cells
                // updated at x 1 and x 2 of row 0. The first is now WALKABLE, and the second has
                // no properties and so is not walkable.
                Assert.True(h.Backend.GetMap().tiles[0][1].isWalkable());
                Assert.False(h.Backend.GetMap().tiles[0][2].isWalkable());
                Assert.Contains(h.Ui(() => h.Gui.entityMeshes.ToArray()), e => e.ObjectId == 9 && e.YPosition == 1);
            }
        }
    }
}
