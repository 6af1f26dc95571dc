/*
 * Shows the state held by a backend as a map, an info list, a chat log and a challenge panel, and
 * turns the user's input into calls on the client. updateAll copies the map, the players and the
 * dragons into mesh arrays that carry only a colour and a cell position. mapBox_Paint draws those
 * arrays scaled by cellSize, and mapBox_MouseClick uses the same size to turn a click back into a
 * cell. updateAll, appendChatMessage and displayChallenge queue their work with BeginInvoke, so
 * their writes to the meshes, the map size and the controls happen on the window's thread, like
 * the event handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Informatik3.Model;
using Informatik3.Model.Element;
using Microsoft.DirectX.Direct3D;

namespace Informatik3.View
{
    /// <summary>
    /// The client's main window: the map with players and dragons, the info list, the chat and the challenges.
    /// Every public method may be called from the parser's thread and hands its work to the window's thread.
    /// </summary>
    public class DefaultGui : Form
    {
        // the own player's colour, drawn last and smaller so that it stays visible on a shared cell
        private static readonly Color ownColor = Color.Gold;
        private readonly IBackend backend;
        private readonly Client client;
        /// <summary>
        /// Both arrays start empty, so a paint before the first update draws nothing. updateAll
        /// replaces each array as a whole and never changes one in place.
        /// </summary>
        internal MapcellMesh[] cellMeshes = new MapcellMesh[0];
        internal EntityMesh[] entityMeshes = new EntityMesh[0];
        /// <summary>
        /// Stays zero until a map arrives, which makes cellSize return 0.
        /// </summary>
        private int mapWidth;
        private int mapHeight;
        /// <summary>
        /// The loading screen stays visible until updateAll clears Image.
        /// </summary>
        internal PictureBox mapBox = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.StretchImage, Image = Properties.Resources.ladescreen };
        internal ListBox infoList = new ListBox { Dock = DockStyle.Right, Width = 260, TabStop = false };
        internal TextBox chatLog = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, TabStop = false };
        internal TextBox chatInput = new TextBox { Dock = DockStyle.Fill };
        internal Label statusLabel = new Label { Dock = DockStyle.Fill, AutoSize = false };
        internal FlowLayoutPanel challengePanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };

        /// <summary>
        /// Creates the main window for the given backend and client.
        /// </summary>
        /// <param name="backend">The backend that the window shows.</param>
        /// <param name="client">The client that the window's input goes to.</param>
        public DefaultGui(IBackend backend, Client client)
        {
            this.backend = backend;
            this.client = client;
            Text = "Informatik3";
            ClientSize = new Size(900, 640);
            // Lets the form's KeyDown handler see WASD before the focused child control does.
            KeyPreview = true;

            Button sendButton = new Button { Text = "Send", Dock = DockStyle.Right };
            Panel chatLine = new Panel { Dock = DockStyle.Bottom, Height = 26 };
            chatLine.Controls.Add(chatInput);
            chatLine.Controls.Add(sendButton);
            FlowLayoutPanel actions = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            actions.Controls.Add(challengeButton("Skirmish", "skirm"));
            actions.Controls.Add(challengeButton("Stag hunt", "shunt"));
            actions.Controls.Add(challengeButton("Dragon fight", "dragon"));
            statusLabel.Width = 400;
            actions.Controls.Add(statusLabel);
            Panel bottom = new Panel { Dock = DockStyle.Bottom, Height = 190 };
            bottom.Controls.Add(chatLog);
            bottom.Controls.Add(chatLine);
            bottom.Controls.Add(challengePanel);
            bottom.Controls.Add(actions);
            // WinForms docks later-added controls first. So bottom takes the full width at the
            // bottom, infoList takes the right side above it, and mapBox fills what remains. The
            // bottom panel follows the same rule, with actions at the very bottom.
            Controls.Add(mapBox);
            Controls.Add(infoList);
            Controls.Add(bottom);

            sendButton.Click += (sender, e) => sendChatInput();
            // SuppressKeyPress keeps Enter from reaching the text box after the message is sent.
            chatInput.KeyDown += (sender, e) => { if (e.KeyCode == Keys.Enter) { sendChatInput(); e.SuppressKeyPress = true; } };
            KeyDown += DefaultGui_KeyDown;
            mapBox.Paint += mapBox_Paint;
            mapBox.MouseClick += mapBox_MouseClick;
            // Starting focus outside chatInput means WASD moves the player right away, because
            // DefaultGui_KeyDown ignores keys while chatInput has focus.
            ActiveControl = infoList;
            // BeginInvoke needs a window handle. Creating it here lets parser-thread calls queue
            // work before the window is shown; without a handle they would throw.
            CreateHandle();
        }

        /// <summary>
        /// Rebuilds the meshes and the info list from the backend and repaints the map.
        /// </summary>
        public void updateAll()
        {
            onGuiThread(() =>
            {
                Map map = backend.GetMap();
                if (map == null)
                {
                    // Without a map nothing is rebuilt, and the loading screen stays.
                    return;
                }
                // Flattens the rows of tiles into one array, one mesh per cell.
                IMapcell[] cells = map.tiles.SelectMany(line => line).ToArray();
                Player[] players = backend.GetPlayers().ToArray();
                Dragon[] dragons = backend.GetDragons().ToArray();
                mapWidth = map.Width;
                mapHeight = map.Height;
                cellMeshes = cells.Select(c => new MapcellMesh(new Mesh(), material(cellColor(c)), c.getXPosition(), c.getYPosition())).ToArray();
                // Dragons come first, then players. OrderBy on the bool puts the own player (true)
                // after the others (false), and Paint draws in array order, so the own player is
                // drawn on top of anyone on the same cell.
                entityMeshes = dragons.Select(d => new EntityMesh(new Mesh(), material(Color.OrangeRed), d.getXPosition(), d.getYPosition(), d.Id))
                    .Concat(players.OrderBy(p => p.Id == backend.OwnID).Select(p => new EntityMesh(new Mesh(), material(p.Id == backend.OwnID ? ownColor : Color.Purple), p.getXPosition(), p.getYPosition(), p.Id)))
                    .ToArray();

                // Setting DataSource to this new list replaces the whole list each update.
                List<string> info = new List<string> { "Online: " + backend.PlayersOnline, "Server time: " + backend.ServerTime, "Players:" };
                info.AddRange(players.Select(p => (p.Id == backend.OwnID ? " * " : "   ") + p.Description + " (" + p.Id + "): " + p.Points + " points"));
                info.Add("Dragons:");
                info.AddRange(dragons.Select(d => "   " + d.description + " (" + d.Id + ")"));
                // Only the newest result is shown. LastOrDefault gives null when there are none
                // yet.
                Result result = backend.GetResults().LastOrDefault();
                if (result != null)
                {
                    info.Add("Result of round " + result.Round + ":");
                    info.AddRange(new[] { result.O1, result.O2 }.Select(o => "   " + o.Id + ": " + o.Decision + ", " + o.Points + " points, total " + o.Total));
                }
                infoList.DataSource = info;
                // Removing the stretched loading image lets the Paint handler's drawing show on
                // its own.
                mapBox.Image = null;
                mapBox.Invalidate();
            });
        }

        /// <summary>
        /// Appends a line "source: text" to the chat log.
        /// </summary>
        /// <param name="source">The sender's name.</param>
        /// <param name="text">The message.</param>
        public void appendChatMessage(string source, string text)
        {
            onGuiThread(() => chatLog.AppendText(source + ": " + text + Environment.NewLine));
        }

        /// <summary>
        /// Asks the user to accept a challenge, or, once it is accepted, for the decision of its type.
        /// </summary>
        /// <param name="id">The other player's id.</param>
        /// <param name="type">SKIRMISH, STAGHUNT or DRAGON.</param>
        /// <param name="accepted">True if both players have accepted the challenge.</param>
        public void displayChallenge(int id, string type, bool accepted)
        {
            onGuiThread(() =>
            {
                // Only one challenge is shown at a time: a new one replaces whatever the panel
                // held.
                challengePanel.Controls.Clear();
                if (!accepted)
                {
                    challengePanel.Controls.Add(new Label { Text = "Player " + id + " challenges you to " + type + ":", AutoSize = true });
                    // In this branch accepted is always false, so that is the value passed on.
                    challengePanel.Controls.Add(answerButton("Accept", () => client.acceptChallenge(id, type, accepted)));
                    // Declining only clears the panel through answerButton; nothing is sent to the
                    // client.
                    challengePanel.Controls.Add(answerButton("Decline", () => { }));
                    return;
                }
                challengePanel.Controls.Add(new Label { Text = type + " against player " + id + ", your decision:", AutoSize = true });
                // A type other than these three shows only the label and no decision buttons.
                switch (type)
                {
                    case "STAGHUNT":
                        challengePanel.Controls.Add(answerButton("Stag", () => client.sendStagHuntDecision((int)EDecision.STAG)));
                        challengePanel.Controls.Add(answerButton("Bunny", () => client.sendStagHuntDecision((int)EDecision.BUNNY)));
                        break;
                    case "DRAGON":
                        challengePanel.Controls.Add(answerButton("Fight", () => client.sendDragonFightDecision((int)EDecision.FIGHT)));
                        challengePanel.Controls.Add(answerButton("Rest", () => client.sendDragonFightDecision((int)EDecision.REST)));
                        break;
                    case "SKIRMISH":
                        challengePanel.Controls.Add(answerButton("Sword", () => client.sendSkyrmishDecision((int)EDecision.SWORD)));
                        challengePanel.Controls.Add(answerButton("Alchemy", () => client.sendSkyrmishDecision((int)EDecision.ALCHEMY)));
                        challengePanel.Controls.Add(answerButton("Magic", () => client.sendSkyrmishDecision((int)EDecision.MAGIC)));
                        break;
                }
            });
        }

        /// <summary>
        /// Runs the action on the window's thread without waiting for it.
        /// </summary>
        private void onGuiThread(Action action)
        {
            // After the window is disposed, calls from other threads are dropped instead of
            // queued.
            if (!IsDisposed)
            {
                BeginInvoke(action);
            }
        }

        /// <summary>
        /// A button that answers the shown challenge once and clears it.
        /// </summary>
        private Button answerButton(string text, Action answer)
        {
            Button button = new Button { Text = text, AutoSize = true };
            // The panel is cleared before the answer runs, so each shown challenge can be answered
            // only once.
            button.Click += (sender, e) => { challengePanel.Controls.Clear(); answer(); };
            return button;
        }

        /// <summary>
        /// A button that challenges the player on the own cell.
        /// </summary>
        private Button challengeButton(string text, string chal)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) =>
            {
                try
                {
                    // Any exception from the client is reported with the same message, and success
                    // clears the earlier message.
                    client.askForChallenge(chal);
                    statusLabel.Text = "";
                }
                catch (Exception)
                {
                    statusLabel.Text = "There is no other player on your cell.";
                }
            };
            return button;
        }

        private static Material material(Color color)
        {
            return new Material { Diffuse = color };
        }

        private static Color cellColor(IMapcell cell)
        {
            // The first matching check wins. For example, a cell that is both forest and huntable
            // is drawn forest green. Black marks a cell that matches no check.
            if (cell.isWall()) return Color.DimGray;
            if (cell.isWater()) return Color.SteelBlue;
            if (cell.isForest()) return Color.ForestGreen;
            if (cell.isHuntable()) return Color.YellowGreen;
            if (cell.isWalkable()) return Color.Beige;
            return Color.Black;
        }

        private int cellSize()
        {
            // Cells are square, so the smaller of the two fits is used, with a minimum of 1. For
            // example, a 640x450 box with a 20x15 map gives min(32, 30) = 30. Before any map
            // arrives mapWidth is 0, and the method returns 0 without dividing.
            return mapWidth == 0 ? 0 : Math.Max(1, Math.Min(mapBox.Width / mapWidth, mapBox.Height / mapHeight));
        }

        internal void sendChatInput()
        {
            // Whitespace-only input is not sent but is still cleared. Other text is sent
            // untrimmed.
            if (chatInput.Text.Trim().Length > 0)
            {
                client.sendChat(chatInput.Text);
            }
            chatInput.Clear();
        }

        internal void DefaultGui_KeyDown(object sender, KeyEventArgs e)
        {
            if (chatInput.Focused)
            {
                return;
            }
            // Only W, A, S and D are mapped, to lowercase letters; every other key is left to
            // normal handling.
            string key = e.KeyCode == Keys.W ? "w" : e.KeyCode == Keys.A ? "a" : e.KeyCode == Keys.S ? "s" : e.KeyCode == Keys.D ? "d" : null;
            if (key != null)
            {
                client.sendKey(key);
                // Keeps the key from also reaching the focused control, for example the info list
                // jumping to an entry.
                e.SuppressKeyPress = true;
            }
        }

        private void mapBox_MouseClick(object sender, MouseEventArgs e)
        {
            // Moves focus off chatInput so later WASD presses reach DefaultGui_KeyDown again.
            infoList.Focus();
            int size = cellSize();
            // Integer division turns pixels into a cell. With size 30, a click at (95, 40) gives
            // cell (3, 1). The bounds check drops clicks in the part of the box to the right of or
            // below the drawn map.
            if (size > 0 && e.X / size < mapWidth && e.Y / size < mapHeight)
            {
                client.goPathWithOwnPlayer(e.X / size, e.Y / size);
            }
        }

        private void mapBox_Paint(object sender, PaintEventArgs e)
        {
            int size = cellSize();
            foreach (MapcellMesh cell in cellMeshes)
            {
                // Each cell gets its own brush, which is disposed after use. Only the material's
                // diffuse colour and the position are taken from the mesh.
                using (Brush brush = new SolidBrush(cell.Material.Diffuse))
                {
                    e.Graphics.FillRectangle(brush, cell.XPosition * size, cell.YPosition * size, size, size);
                }
                e.Graphics.DrawRectangle(Pens.Gray, cell.XPosition * size, cell.YPosition * size, size, size);
            }
            foreach (EntityMesh entity in entityMeshes)
            {
                // The own player's circle gets the larger inset and so is smaller. With size 16 it
                // is 8 pixels wide, while others are 12, so a player under it stays visible.
                int inset = entity.Material.Diffuse == ownColor ? size / 4 : size / 8;
                using (Brush brush = new SolidBrush(entity.Material.Diffuse))
                {
                    e.Graphics.FillEllipse(brush, entity.XPosition * size + inset, entity.YPosition * size + inset, size - 2 * inset, size - 2 * inset);
                }
            }
        }
    }
}
