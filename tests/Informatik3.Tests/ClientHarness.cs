using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Informatik3.Model;
using Informatik3.View;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Informatik3.Tests
{
    /// <summary>
    /// Plays the game server's part on 127.0.0.1: reads the client's lines and writes frames of shared/PROTOCOL.md.
    /// </summary>
    class FakeServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port, which Port reads back once Start has run, so
        /// a test never collides with a running server.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private TcpClient connection;
        private StreamReader reader;
        private int number;

        public FakeServer()
        {
            listener.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Accept()
        {
            connection = listener.AcceptTcpClient();
            // Five seconds bound every ReadLine, so a client that never sends fails the test with
            // an IOException instead of hanging it.
            connection.ReceiveTimeout = 5000;
            reader = new StreamReader(connection.GetStream(), Encoding.UTF8);
        }

        /// <summary>The client's next line, null when it closed the connection.</summary>
        public string ReadLine() => reader.ReadLine();

        /// <summary>Whether the client sends nothing more within a short time.</summary>
        public bool Silent()
        {
            // A timeout ends ReadLine with an IOException, which counts as silence, as does a
            // closed connection (null); finally restores the five seconds for the reads that
            // follow.
            connection.ReceiveTimeout = 300;
            try { return reader.ReadLine() == null; }
            catch (IOException) { return true; }
            finally { connection.ReceiveTimeout = 5000; }
        }

        /// <summary>Sends the lines as one frame begin:N ... end:N.</summary>
        public void Send(params string[] lines) => Write(Frame(lines));

        /// <summary>
        /// Every call takes the next number, even if the text is never written, so frames count 1,
        /// 2, 3 in the order they are built.
        /// </summary>
        public string Frame(params string[] lines)
        {
            number++;
            return "begin:" + number + "\r\n" + string.Concat(lines.Select(l => l + "\r\n")) + "end:" + number + "\r\n";
        }

        /// <summary>
        /// Writes the text as it is, with no framing, so a test can split one frame over several
        /// writes.
        /// </summary>
        public void Write(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            connection.GetStream().Write(bytes, 0, bytes.Length);
        }

        public static string[] Player(int id, int x, int y, int points = 0) =>
            new[] { "begin:player", "id:" + id, "type:Player", "busy:false", "desc:P" + id, "x:" + x, "y:" + y, "points:" + points, "end:player" };

        public static string[] Dragon(int id, int x, int y) =>
            new[] { "begin:dragon", "id:" + id, "type:Dragon", "busy:false", "desc:D" + id, "x:" + x, "y:" + y, "end:dragon" };

        /// <summary>
        /// "row" carries x and "col" carries y.
        /// </summary>
        public static string[] Cell(int x, int y, params string[] props) =>
            new[] { "begin:cell", "row:" + x, "col:" + y, "begin:props" }.Concat(props).Concat(new[] { "end:props", "end:cell" }).ToArray();

        /// <summary>A map of rows of characters: '#' wall, '~' water, 'F' forest, 'H' huntable, else walkable.</summary>
        public static string[] Map(params string[] rows)
        {
            // Width comes from the first row, so every row must have the same length.
            List<string> lines = new List<string> { "begin:map", "width:" + rows[0].Length, "height:" + rows.Length, "begin:cells" };
            for (int y = 0; y < rows.Length; y++)
                for (int x = 0; x < rows[y].Length; x++)
                    lines.AddRange(Cell(x, y, rows[y][x] == '#' ? new[] { "WALL" } : rows[y][x] == '~' ? new[] { "WATER" } : rows[y][x] == 'F' ? new[] { "WALKABLE", "FOREST" } : rows[y][x] == 'H' ? new[] { "WALKABLE", "HUNTABLE" } : new[] { "WALKABLE" }));
            lines.AddRange(new[] { "end:cells", "end:map" });
            return lines.ToArray();
        }

        public static string[] Wrap(string name, params string[][] parts) =>
            new[] { "begin:" + name }.Concat(parts.SelectMany(p => p)).Concat(new[] { "end:" + name }).ToArray();

        public void Dispose()
        {
            connection?.Close();
            listener.Stop();
        }
    }

    /// <summary>
    /// The one UI thread of the test run (Mono's WinForms posts Application.Exit to the first UI thread):
    /// it runs Application.Run again each time the program ended it, and counts those ends.
    /// </summary>
    static class UiThread
    {
        public static readonly Control Marshal;
        public static int Ends;

        static UiThread()
        {
            ManualResetEventSlim ready = new ManualResetEventSlim();
            Control marshal = null;
            Thread ui = new Thread(() =>
            {
                // Created on this thread, so Invoke on Marshal always runs the delegate here.
                marshal = new Control();
                marshal.CreateControl();
                ready.Set();
                // Application.Run with no form runs until Application.Exit; the loop starts it
                // again, so the next harness still finds a running message loop.
                while (true)
                {
                    Application.Run();
                    Ends++;
                }
            });
            // WinForms needs a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            // Marshal is only set after the control exists.
            ready.Wait();
            Marshal = marshal;
        }
    }

    /// <summary>
    /// Runs the client as Program.Main does, on the UI thread, against a FakeServer.
    /// </summary>
    class ClientHarness : IDisposable
    {
        public readonly FakeServer Server = new FakeServer();
        public readonly Client Client;
        /// <summary>
        /// Counts the ends that happened before this harness, so Ended sees only the ones after.
        /// </summary>
        private readonly int ends = UiThread.Ends;

        public ClientHarness()
        {
            Client = Ui(() => new Client());
        }

        public DefaultGui Gui => Client.GUI;

        /// <summary>
        /// Reads the private field "backend" by reflection, so renaming that field breaks this.
        /// </summary>
        public IBackend Backend => (IBackend)typeof(Client).GetField("backend", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Client);

        /// <summary>Runs the function on the UI thread and returns its result.</summary>
        public T Ui<T>(Func<T> function) => (T)UiThread.Marshal.Invoke(function);

        public void Ui(Action action) => UiThread.Marshal.Invoke(action);

        public GUI_enter_IP AddressWindow => Ui(() => Application.OpenForms.OfType<GUI_enter_IP>().FirstOrDefault());

        /// <summary>Connects through the address window and reads the three get commands of InitClient.</summary>
        public void Connect()
        {
            Ui(() =>
            {
                AddressWindow.portBox.Text = Server.Port.ToString();
                AddressWindow.connectButton.PerformClick();
            });
            Server.Accept();
            Assert.Equal(new[] { "get:myid", "get:map", "get:ents" }, new[] { Server.ReadLine(), Server.ReadLine(), Server.ReadLine() });
        }

        /// <summary>Connects and loads a world: own id 7, the given map and entities.</summary>
        public void Load(string[] map, params string[][] entities)
        {
            Connect();
            Server.Send("begin:yourid", "7", "end:yourid");
            Server.Send(map);
            Server.Send(FakeServer.Wrap("ents", entities));
            // One mesh per entity, so equal counts mean every entity has arrived.
            WaitFor(() => Gui.cellMeshes.Length > 0 && Gui.entityMeshes.Length == entities.Length);
        }

        /// <summary>Waits until the condition, checked on the UI thread, holds.</summary>
        public void WaitFor(Func<bool> condition)
        {
            // 250 tries of 20 ms give about five seconds.
            for (int i = 0; i < 250 && !Ui(condition); i++)
            {
                Thread.Sleep(20);
            }
            Assert.True(Ui(condition), "condition not reached");
        }

        /// <summary>Clicks the window's button with the given text.</summary>
        public void Click(string text) => Ui(() => All(Gui).OfType<Button>().First(b => b.Text == text).PerformClick());

        /// <summary>
        /// Depth-first, so buttons inside panels are found too.
        /// </summary>
        private static IEnumerable<Control> All(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>Whether the program ended its Application.Run since this harness started.</summary>
        public bool Ended() => UiThread.Ends > ends;

        public void Dispose()
        {
            Ui(() =>
            {
                // ToArray copies the list, because closing a form changes OpenForms during the
                // loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Close();
            });
            // Waits up to about five seconds for the program to end before the server stops.
            for (int i = 0; i < 250 && !Ended(); i++) Thread.Sleep(20);
            Server.Dispose();
        }
    }
}
