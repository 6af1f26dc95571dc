/*
 * Writes a string to the client's network stream as UTF-8 bytes; the caller supplies any line
 * ending.
 */
using System;
using System.Data;
using System.Net.Sockets;
using System.Text;

namespace Informatik3.Controller.Element
{
    class Sender
    {
        TcpClient tcpclient;

        public Sender(TcpClient tcpClient)
        {
            Tcpclient = tcpClient;
        }

        public TcpClient Tcpclient
        {
            get { return tcpclient; }
            set { tcpclient = value; }
        }
        
        public void Send(String message)
        {
            //Get the access to communication
            NetworkStream netStream = tcpclient.GetStream();

                // Sends the message to the server
                Byte[] sendBytes = Encoding.UTF8.GetBytes(message);
                // All bytes go out in one Write call; there is no extra framing beyond what the
                // string already holds.
                netStream.Write(sendBytes, 0, sendBytes.Length);
        }
    }
}
