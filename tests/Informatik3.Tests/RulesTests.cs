/*
 * Tests the rules the jobs rely on. They check that native path finding goes round walls and
 * refuses unreachable targets, that the parser logs and skips bad frames, that the connector
 * throws with no server, and that the buffer and the sort and search helpers behave. Each test
 * builds its own objects, so no state is shared between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Informatik3.Buffer;
using Informatik3.Controller;
using Informatik3.DataHandling;
using Informatik3.Model;
using Informatik3.Model.Element;
using Informatik3.Pathfinding;
using Xunit;

namespace Informatik3.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: the native path finding, the parser's refusals, the connection's errors and the DataHandling helpers.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Builds a map from text rows, with '#' as wall and any other character walkable. Cells
        /// are added row by row, and the width comes from the first row, so every row must be that
        /// length.
        /// </summary>
        private static Map MapOf(params string[] rows)
        {
            List<IMapcell> cells = new List<IMapcell>();
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    cells.Add(new Mapcell(x, y, new List<EMapcell> { rows[y][x] == '#' ? EMapcell.WALL : EMapcell.WALKABLE }));
            return new Map(rows[0].Length, rows.Length, cells);
        }

        /// <summary>
        /// Builds a cell with no content, used only as a position to query or to compare against
        /// path entries.
        /// </summary>
        private static Mapcell Cell(int x, int y) => new Mapcell(x, y, null);

        [Fact]
        public void PathGoesShortestRoundAWallAndIsNullForAWalledOffOrOutsideTarget()
        {
            // Going round the wall in column 2 means dropping to row 2, for example
            // (1,1),(1,2),(2,2),(3,2),(3,1),(3,0),(4,0). That is 7 steps, and the start is not
            // part of the path. (1,4) is boxed in by walls on three sides and the map edge below,
            // and (7,0) lies past the width of 5.
            Map map = MapOf("..#..", "..#..", ".....", "###.#", "#.#..");
            IMapcell[] path = PathfindingDLL.FindPath(Cell(1, 0), Cell(4, 0), map);

            Assert.Equal(7, path.Length);
            Assert.Equal(Cell(1, 1), path[0]);
            Assert.Equal(Cell(4, 0), path[6]);
            Assert.Contains(Cell(4, 0), new HashSet<IMapcell>(path));
            // Each step must be one orthogonal move onto a walkable tile; tiles are indexed
            // [y][x].
            for (int i = 1; i < path.Length; i++)
            {
                Assert.Equal(1, Math.Abs(path[i].getXPosition() - path[i - 1].getXPosition()) + Math.Abs(path[i].getYPosition() - path[i - 1].getYPosition()));
                Assert.True(map.tiles[path[i].getYPosition()][path[i].getXPosition()].isWalkable());
            }
            Assert.Null(PathfindingDLL.FindPath(Cell(1, 0), Cell(1, 4), map));
            Assert.Null(PathfindingDLL.FindPath(Cell(1, 0), Cell(7, 0), map));
        }

        /// <summary>Parses the frames and returns what the parser wrote to the console.</summary>
        private static string Parse(Backend backend, params string[] frames)
        {
            MsgBuffer buffer = new MsgBuffer(20);
            foreach (string frame in frames) buffer.Append(frame);
            Parser parser = new Parser(backend, buffer, null);
            // StartParsing only returns once StopWorking is set, so a second thread sets it after
            // 200 ms to let the queued frames drain.
            System.Threading.Thread stopper = new System.Threading.Thread(() => { System.Threading.Thread.Sleep(200); parser.StopWorking = true; });
            System.IO.TextWriter console = Console.Out;
            System.IO.StringWriter output = new System.IO.StringWriter();
            // The parser reports refusals only on the console, so output is captured here. The
            // finally block restores the console even if parsing throws.
            Console.SetOut(output);
            try
            {
                stopper.Start();
                parser.StartParsing();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void ParserRefusesUnknownIncompleteAndMalformedMessagesAndGoesOn()
        {
            Backend backend = new Backend();
            // The first four frames are an unknown block, a begin/end number mismatch, a
            // non-numeric time and a non-numeric player id. The last, valid frame sets the id to
            // 5, which shows the parser carries on after each refusal.
            string output = Parse(backend, "begin:1\r\nbegin:foo\r\nend:1\r\n", "begin:1\r\nans:ok\r\nend:2\r\n",
                "begin:1\r\nbegin:time\r\nsoon\r\nend:time\r\nend:1\r\n", "begin:1\r\nbegin:player\r\nid:x\r\nend:player\r\nend:1\r\n",
                "begin:2\r\nbegin:yourid\r\n5\r\nend:yourid\r\nend:2\r\n");
            Assert.Contains("no valid content", output);
            Assert.Contains("incomplete", output);
            Assert.Contains("time message", output);
            Assert.Contains("Player message", output);
            Assert.Equal(5, backend.OwnID);
        }

        [Fact]
        public void ConnectorFailsWithoutAServerOrConnection()
        {
            // Port 0 makes the system pick a free port. Stopping the listener right away leaves
            // that port with no server behind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Connector connector = new Connector(new MsgBuffer(5));

            Assert.Throws<SocketException>(() => connector.ConnectToSRV("127.0.0.1", port));
            // Sending before any successful connect must throw exactly Exception.
            Assert.Throws<Exception>(() => connector.SendCmdToSRV("get:map"));
        }

        [Fact]
        public void MsgBufferKeepsOrderAndRefusesPastItsSize()
        {
            MsgBuffer buffer = new MsgBuffer(2);
            buffer.Append("a");
            buffer.Append("b");
            // With a size of 2, "c" is dropped rather than replacing an older entry.
            buffer.Append("c");
            Assert.True(buffer.IsFull());
            Assert.Equal("a", buffer.ExtractMsg());
            Assert.Equal("b", buffer.ExtractMsg());
            Assert.Throws<Exception>(() => buffer.ExtractMsg());
        }

        [Fact]
        public void SortAndSearchHelpersSortAndFind()
        {
            // The comparer means "a goes after b", which gives ascending order with the duplicate
            // 3 kept.
            List<int> sorted = new QuickSort<int>().Sort(new List<int> { 5, 3, 9, 1, 3, 7, 0 }, (a, b) => a > b);
            Assert.Equal(new[] { 0, 1, 3, 3, 5, 7, 9 }, sorted);
            Assert.Empty(new QuickSort<int>().Sort(new List<int>(), (a, b) => a > b));

            BinarySearch<int> binary = new BinarySearch<int>();
            Assert.Equal(7, binary.Find(sorted, x => x.CompareTo(7)));
            Assert.Equal(0, binary.Find(sorted, x => x.CompareTo(0)));
            // A miss returns default(int), which is 0 and so looks the same as finding 0.
            Assert.Equal(default(int), binary.Find(sorted, x => x.CompareTo(4)));

            Assert.Equal("bb", new LinearSearch<string>().Find(new List<string> { "a", "bb", "c" }, s => s.Length == 2));
            Assert.Null(new LinearSearch<string>().Find(new List<string> { "a" }, s => s.Length == 2));

            Player anna = new Player(1, 0, 0) { Description = "Anna", Busy = true };
            Player bert = new Player(2, 5, 5) { Description = "Bert" };
            List<Player> players = new List<Player> { anna, bert };
            // Anna is busy, so the first free player is Bert.
            Assert.Same(bert, SortAndSearch.FindNotBusyPlayer(players));
            Assert.Same(bert, SortAndSearch.FindPlayerByName(players, "Bert"));
            // Within a range of 2, Anna counts as near the probe built with 1,1, and no one counts
            // as near the one built with 9,0.
            Assert.Same(anna, SortAndSearch.FindPlayerInNeighborhood(players, new Player(3, 1, 1), 2));
            Assert.Null(SortAndSearch.FindPlayerInNeighborhood(players, new Player(3, 9, 0), 2));
        }
    }
}
