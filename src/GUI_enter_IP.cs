using System;
using System.Windows.Forms;

namespace Informatik3
{
    /// <summary>
    /// Eingabefenster für die IP und den Port des Servers.
    /// Verbinden übergibt beide an Client.InitClient, Schliessen ohne Verbindung beendet das Programm.
    /// </summary>
    public class GUI_enter_IP : Form
    {
        private Client client;
        private bool connecting;
        internal TextBox ipBox = new TextBox { Text = "127.0.0.1", Dock = DockStyle.Top };
        internal TextBox portBox = new TextBox { Text = "4711", Dock = DockStyle.Top };
        internal Button connectButton = new Button { Text = "Connect", Dock = DockStyle.Top };
        internal Label messageLabel = new Label { Dock = DockStyle.Fill };

        /// <summary>
        /// Erstellt das Eingabefenster für den übergebenen Client
        /// </summary>
        /// <param name="client">Client, der mit dem Server verbunden wird</param>
        public GUI_enter_IP(Client client)
        {
            this.client = client;
            Text = "Informatik3 - Server";
            ClientSize = new System.Drawing.Size(260, 130);
            Controls.Add(messageLabel);
            Controls.Add(connectButton);
            Controls.Add(portBox);
            Controls.Add(new Label { Text = "Port", Dock = DockStyle.Top, AutoSize = true });
            Controls.Add(ipBox);
            Controls.Add(new Label { Text = "IP", Dock = DockStyle.Top, AutoSize = true });
            AcceptButton = connectButton;
            connectButton.Click += connectButton_Click;
            FormClosed += (sender, e) => { if (!connecting) Application.Exit(); };
        }

        /// <summary>
        /// Prüft den Port und verbindet den Client mit dem Server
        /// </summary>
        private void connectButton_Click(object sender, EventArgs e)
        {
            int port;
            if (!Int32.TryParse(portBox.Text.Trim(), out port))
            {
                messageLabel.Text = "The port must be a number.";
                return;
            }
            connecting = true;
            Close();
            client.InitClient(ipBox.Text.Trim(), port);
        }
    }
}
