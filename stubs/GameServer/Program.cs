// Stand-in for the game's server, which is not part of this project and is not rebuilt here.
// It speaks shared/PROTOCOL.md exactly, listens on 127.0.0.1 only and reads its map from map.txt beside it:
// '.' walkable, '#' wall, 'F' forest, '~' water (not walkable), 'H' huntable, 'D' a dragon on a walkable cell.
// Rules of the challenges between two players on one cell (decisions as the client's EDecision values):
// - stag hunt: STAG and STAG give 4 points each, BUNNY gives 2, a lone STAG gives 0.
// - dragon fight: both FIGHT slay the dragon, 3 points each; REST gives 1, a lone FIGHT gives 0.
// - skirmish: SWORD beats ALCHEMY, ALCHEMY beats MAGIC, MAGIC beats SWORD; the winner gets 2, a tie 1 each, the loser 0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Informatik3.GameServer
{
    /// <summary>
    /// Starts the stand-in server: GameServer.exe [port], 4711 by default.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? Int32.Parse(args[0]) : 4711;
            World world = new World(File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "map.txt")));
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("GameServer listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient tcp = listener.AcceptTcpClient();
                new Thread(() => world.Serve(tcp)) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>
    /// A connected client and its player.
    /// </summary>
    class Session
    {
        public int Id, X, Y, Points;
        public string Name;
        public StreamWriter Out;
        private int number;

        /// <summary>
        /// Sends the lines as one numbered message: begin:N, the lines, end:N.
        /// </summary>
        public void Send(IEnumerable<string> lines)
        {
            number++;
            try
            {
                Out.Write("begin:" + number + "\r\n" + string.Concat(lines.Select(l => l + "\r\n")) + "end:" + number + "\r\n");
                Out.Flush();
            }
            catch (IOException)
            {
                // the client is gone; its own thread removes it
            }
        }

        public void Send(params string[] lines)
        {
            Send((IEnumerable<string>)lines);
        }
    }

    /// <summary>
    /// A challenge from one player to another, with the decisions once it is accepted.
    /// </summary>
    class Challenge
    {
        public Session From, To;
        public string Type;
        public bool Accepted;
        public Dictionary<Session, int> Decisions = new Dictionary<Session, int>();
    }

    /// <summary>
    /// The map, the players, the dragons and the challenges; every command is handled under one lock.
    /// </summary>
    class World
    {
        static readonly string[] DecisionNames = { "FIGHT", "REST", "STAG", "BUNNY", "SWORD", "ALCHEMY", "MAGIC" };
        static readonly Dictionary<string, string> Types = new Dictionary<string, string> { { "skirm", "SKIRMISH" }, { "shunt", "STAGHUNT" }, { "dragon", "DRAGON" } };
        static readonly Dictionary<string, int[]> Allowed = new Dictionary<string, int[]> { { "DRAGON", new[] { 0, 1 } }, { "STAGHUNT", new[] { 2, 3 } }, { "SKIRMISH", new[] { 4, 5, 6 } } };

        private readonly object sync = new object();
        private readonly string[] map;
        private readonly int width, height;
        private readonly List<int[]> walkable = new List<int[]>();
        private readonly List<int[]> dragons = new List<int[]>();
        private readonly List<Session> sessions = new List<Session>();
        private readonly List<Challenge> challenges = new List<Challenge>();
        private int nextId = 1, round;

        public World(string[] lines)
        {
            map = lines.Where(l => l.Length > 0).ToArray();
            height = map.Length;
            width = map[0].Length;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (Walkable(x, y)) walkable.Add(new[] { x, y });
                    if (map[y][x] == 'D') dragons.Add(new[] { 100 + dragons.Count, x, y });
                }
            }
        }

        /// <summary>
        /// Serves one client until it leaves.
        /// </summary>
        public void Serve(TcpClient tcp)
        {
            NetworkStream stream = tcp.GetStream();
            Session me = new Session { Out = new StreamWriter(stream, new UTF8Encoding(false)) };
            lock (sync)
            {
                me.Id = nextId++;
                me.Name = "Player" + me.Id;
                int[] start = walkable[(me.Id - 1) % walkable.Count];
                me.X = start[0];
                me.Y = start[1];
                me.Send("begin:server", "ver:1", "end:server");
                me.Send("begin:time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(), "end:time");
                sessions.Add(me);
                SendOnline();
                foreach (Session other in sessions.Where(s => s != me)) other.Send(Wrap("upd", PlayerLines(me)));
            }
            try
            {
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0) lock (sync) Handle(me, line);
                }
            }
            catch (IOException)
            {
                // connection lost
            }
            lock (sync)
            {
                sessions.Remove(me);
                challenges.RemoveAll(c => c.From == me || c.To == me);
                SendOnline();
                Broadcast(Wrap("del", PlayerLines(me)));
            }
            tcp.Close();
        }

        private void Handle(Session me, string line)
        {
            string[] p = line.Split(':');
            string word = p.Length > 1 && (p[0] == "get" || p[0] == "ask") ? p[1] : p[0];
            if (p[0] == "get" && p.Length == 2 && word == "myid") me.Send("begin:yourid", me.Id.ToString(), "end:yourid");
            else if (p[0] == "get" && p.Length == 2 && word == "map") me.Send(MapLines());
            else if (p[0] == "get" && p.Length == 2 && word == "ents") me.Send(Wrap("ents", sessions.SelectMany(PlayerLines).Concat(dragons.SelectMany(DragonLines))));
            else if (p[0] == "ask" && word == "say" && p.Length > 2) Broadcast("begin:mes", "srcid:" + me.Id, "src:" + me.Name, "txt:" + line.Substring(8), "end:mes");
            else if (p[0] == "ask" && word == "mv") Move(me, p);
            else if (p[0] == "ask" && word == "chal") Challenge(me, p);
            else if (p[0] == "ask" && word == "set") Decide(me, p);
            else if (p.Length > 1 && (p[0] == "get" ? new[] { "myid", "map", "ents" } : p[0] == "ask" ? new[] { "say" } : new string[0]).Contains(word)) me.Send("ans:invalid");
            else me.Send("ans:unknown:" + new string(word.Where(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')).ToArray()));
        }

        private void Move(Session me, string[] p)
        {
            int[] step = p.Length != 3 ? null : p[2] == "lft" ? new[] { -1, 0 } : p[2] == "rgt" ? new[] { 1, 0 } : p[2] == "up" ? new[] { 0, -1 } : p[2] == "dwn" ? new[] { 0, 1 } : null;
            if (step == null)
            {
                me.Send("ans:invalid");
            }
            else if (Walkable(me.X + step[0], me.Y + step[1]))
            {
                me.X += step[0];
                me.Y += step[1];
                Broadcast(Wrap("upd", PlayerLines(me)));
                me.Send("ans:ok");
            }
            else
            {
                me.Send("ans:no");
            }
        }

        private void Challenge(Session me, string[] p)
        {
            int id;
            if (p.Length != 4 || !Types.ContainsKey(p[2]) || !Int32.TryParse(p[3], out id))
            {
                me.Send("ans:invalid");
                return;
            }
            string type = Types[p[2]];
            Session other = sessions.FirstOrDefault(s => s.Id == id);
            if (other == null || other == me || other.X != me.X || other.Y != me.Y)
            {
                me.Send("ans:no");
                return;
            }
            Challenge asked = challenges.FirstOrDefault(c => c.From == other && c.To == me && c.Type == type && !c.Accepted);
            me.Send("ans:ok");
            if (asked != null)
            {
                asked.Accepted = true;
                challenges.RemoveAll(c => c != asked && (c.From == me || c.To == me || c.From == other || c.To == other));
                me.Send(ChallengeLines(other.Id, type, true));
                other.Send(ChallengeLines(me.Id, type, true));
            }
            else
            {
                challenges.RemoveAll(c => c.From == me && !c.Accepted);
                challenges.Add(new Challenge { From = me, To = other, Type = type });
                other.Send(ChallengeLines(me.Id, type, false));
            }
        }

        private void Decide(Session me, string[] p)
        {
            int decision;
            if (p.Length != 4 || !Types.ContainsKey(p[2]) || !Int32.TryParse(p[3], out decision))
            {
                me.Send("ans:invalid");
                return;
            }
            Challenge game = challenges.FirstOrDefault(c => c.Accepted && c.Type == Types[p[2]] && (c.From == me || c.To == me));
            if (game == null || !Allowed[game.Type].Contains(decision))
            {
                me.Send("ans:no");
                return;
            }
            game.Decisions[me] = decision;
            me.Send("ans:ok");
            if (game.Decisions.Count < 2)
            {
                return;
            }
            challenges.Remove(game);
            round++;
            int a = game.Decisions[game.From], b = game.Decisions[game.To];
            int pointsFrom = Points(game.Type, a, b), pointsTo = Points(game.Type, b, a);
            game.From.Points += pointsFrom;
            game.To.Points += pointsTo;
            string[] result = new[] { "begin:result", "round:" + round, "running:false", "delay:0", "begin:opponents" }
                .Concat(OpponentLines(game.From, a, pointsFrom)).Concat(OpponentLines(game.To, b, pointsTo))
                .Concat(new[] { "end:opponents", "end:result" }).ToArray();
            game.From.Send(result);
            game.To.Send(result);
            Broadcast(Wrap("upd", PlayerLines(game.From)));
            Broadcast(Wrap("upd", PlayerLines(game.To)));
        }

        /// <summary>
        /// The points that a decision wins against the other's decision, by the rules at the top of this file.
        /// </summary>
        private static int Points(string type, int mine, int theirs)
        {
            switch (type)
            {
                case "STAGHUNT": return mine == 3 ? 2 : theirs == 2 ? 4 : 0;
                case "DRAGON": return mine == 1 ? 1 : theirs == 0 ? 3 : 0;
                default: return mine == theirs ? 1 : theirs == 4 + (mine - 3) % 3 ? 2 : 0;
            }
        }

        private bool Walkable(int x, int y)
        {
            return x >= 0 && y >= 0 && x < width && y < height && ".FHD".IndexOf(map[y][x]) >= 0;
        }

        private void SendOnline()
        {
            Broadcast("begin:online", sessions.Count.ToString(), "end:online");
        }

        private void Broadcast(params string[] lines)
        {
            foreach (Session s in sessions) s.Send(lines);
        }

        private static string[] Wrap(string name, IEnumerable<string> lines)
        {
            return new[] { "begin:" + name }.Concat(lines).Concat(new[] { "end:" + name }).ToArray();
        }

        private static string[] PlayerLines(Session s)
        {
            return new[] { "begin:player", "id:" + s.Id, "type:Player", "busy:false", "desc:" + s.Name, "x:" + s.X, "y:" + s.Y, "points:" + s.Points, "end:player" };
        }

        private static string[] DragonLines(int[] d)
        {
            return new[] { "begin:dragon", "id:" + d[0], "type:Dragon", "busy:false", "desc:Dragon " + d[0], "x:" + d[1], "y:" + d[2], "end:dragon" };
        }

        private static string[] ChallengeLines(int id, string type, bool accepted)
        {
            return new[] { "begin:challenge", "id:" + id, "type:" + type, "accepted:" + (accepted ? "true" : "false"), "end:challenge" };
        }

        private static string[] OpponentLines(Session s, int decision, int points)
        {
            return new[] { "begin:opponent", "id:" + s.Id, "decision:" + DecisionNames[decision], "points:" + points, "total:" + s.Points, "end:opponent" };
        }

        private IEnumerable<string> MapLines()
        {
            List<string> lines = new List<string> { "begin:map", "width:" + width, "height:" + height, "begin:cells" };
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    string props = map[y][x] == '#' ? "WALL" : map[y][x] == '~' ? "WATER" : map[y][x] == 'F' ? "WALKABLE FOREST" : map[y][x] == 'H' ? "WALKABLE HUNTABLE" : "WALKABLE";
                    lines.AddRange(new[] { "begin:cell", "row:" + x, "col:" + y, "begin:props" }.Concat(props.Split(' ')).Concat(new[] { "end:props", "end:cell" }));
                }
            }
            lines.AddRange(new[] { "end:cells", "end:map" });
            return lines;
        }
    }
}
