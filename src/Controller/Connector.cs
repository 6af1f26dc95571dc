/*
 * Opens one TCP connection to the server, sends commands as UTF-8 lines and starts a background
 * Receiver thread that puts incoming messages into the buffer passed to the constructor. The
 * buffer is shared with that Receiver, so whoever reads it gets the server's messages.
 * ConnectToSRV has to succeed before SendCmdToSRV or ReceiveFromSRV can work. DisconnectSRV stops
 * the receive thread, then closes the stream and the client.
 */
using System;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using Informatik3.Buffer;
using Informatik3.Controller.Element;
using System.Threading;

namespace Informatik3.Controller
{
    /// <summary>
    /// Connector-Klasse
    /// stellt die Verbindung zum Server her 
    /// verwaltet alle notwendigen Parameter
    /// </summary>
    public class Connector : IConnector
    {
        /// <summary>
        /// Copied from tcpClient.Connected after each connect and disconnect; it gates
        /// SendCmdToSRV, DisconnectSRV and a second ConnectToSRV.
        /// </summary>
        private Boolean connectionOpen;
        /// <summary>
        /// Handed on to every Receiver this class creates, so received messages end up in this
        /// buffer.
        /// </summary>
        private IBuffer bufferInterface;
        private TcpClient tcpClient;
        private Sender sender;
        private Receiver receiver;
        /// <summary>
        /// Stays null until ReceiveFromSRV runs; DisconnectSRV checks for that before aborting.
        /// </summary>
        private Thread receiveThread;

        /// <summary>
        /// Standardkonstruktor
        /// verlangt die Übergabe eines Buffers
        /// </summary>
        /// <param name="buffer">Buffer zum Speichern der Nachrichten</param>
        public Connector(IBuffer buffer)
        {
            if(buffer == null)
            {
                // Rejecting a null buffer here means every Receiver built later has somewhere to
                // put its messages.
                throw new Exception("A connector needs a buffer to store the received data in.");
            }
            bufferInterface = buffer;
            tcpClient = new TcpClient();
        }

        /// <summary>
        /// stellt eine Verbindung zu dem angegebenen Server her
        /// </summary>
        /// <param name="ipAdress">IP-Adresse</param>
        /// <param name="port">Port</param>
        public void ConnectToSRV(String ipAdress, int port)
        {
            // A second connect is refused while the flag says the first one is still open.
            if(connectionOpen)
            {
                throw new Exception("connection already established");
            }
            if(ipAdress == null ||  ipAdress.Equals(""))
            {
                throw new Exception("IP-Adress is not valid");
            }
            if(port <= 0 || port > Int32.MaxValue) {
                throw new Exception("Port is not valid");
            }
            // Blocks until connected; a SocketException from a refused or unreachable server
            // passes up to the caller unchanged.
            tcpClient.Connect(ipAdress,port);
            connectionOpen = tcpClient.Connected;
            Console.WriteLine("connected to Server");
            if(!connectionOpen)
            {
                throw new Exception("connection could not be established");
            }
        }

        /// <summary>
        /// trennt die Verbindung wenn eine vorhanden ist
        /// </summary>
        public  void DisconnectSRV()
        {
            
            if(!connectionOpen)
            {
                throw new Exception("no connection established to disconnect");
            }
            // The receive thread sits in a blocking read on this stream, so it is stopped before
            // the stream is closed.
            if(receiveThread != null)
            {
                receiveThread.Abort();
            }
            NetworkStream stream = tcpClient.GetStream();
            stream.Close();
            tcpClient.Close();
            connectionOpen = tcpClient.Connected;
            Console.WriteLine("disconnected from Server");
            if(connectionOpen)
            {
                throw new Exception("connection could not be disconnected");
            }
        }

        public void MessageToBuffer()
        {
            if(bufferInterface == null || bufferInterface.IsFull())
            {
                throw new Exception("no buffer available or no space");
            }
            String nachricht = "test";
            bufferInterface.Append(nachricht);
            // Append gives no result, so an empty buffer after the call is the only sign that the
            // message was dropped.
            if(bufferInterface.IsEmpty())
            {
                throw new Exception("buffer is empty, no message arrived");
            }
        }

        /// <summary>
        /// sendet einen Command an den Server
        /// </summary>
        /// <param name="command">Command</param>
        public void SendCmdToSRV(String command)
        {
            if(!connectionOpen)
            {
                throw new Exception("no connection to server established");
            }
            // Null or empty commands are rejected before anything is written to the socket.
            if(command == null || command.Equals(""))
            {
                throw new Exception("command is not valid");
            }
            // Each call builds a new Sender over the same tcpClient, so all commands share one
            // network stream.
            sender = new Sender(tcpClient);
            // Every command ends with exactly one CRLF: "get:map" is sent as "get:map\r\n", and
            // "get:map\r\n" is sent unchanged.
            if (command.EndsWith("\r\n"))
            {
                sender.Send(command);
            }else{
                sender.Send(command + "\r\n");
            }
            Console.WriteLine("sended command to Server");
        }

        /// <summary>
        /// prüft ob eine Verbindung zwischen dem Client und dem Server besteht
        /// </summary>
        /// <returns>status</returns>
        public bool ServerCheckConnected()
        {
            // Reads the socket state directly, unlike GetConnectionOpen, which returns the flag
            // set by the last connect or disconnect.
            return tcpClient.Connected;
        }

        /// <summary>
        /// Each call starts a new Receiver and thread on the same client and buffer; GetStream
        /// inside Receive needs a connected client.
        /// </summary>
        public void ReceiveFromSRV()
        {
            receiver = new Receiver(tcpClient, bufferInterface);
            receiveThread = new Thread(receiver.Receive);
            Console.WriteLine("starting Thread to receive messages from Server");
            // The thread runs until Read reports the host closed the connection or DisconnectSRV
            // aborts it.
            receiveThread.Start();
        }

        [System.Diagnostics.Contracts.ContractInvariantMethod]
        protected void ObjectInvariant()
        {
        }

        public IBuffer GetBufferSpace()
        {
            return bufferInterface;
        }

        public bool GetConnectionOpen()
        {
            return connectionOpen;
        }

    }
}
