using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Informatik3.Buffer;

namespace Informatik3.Controller.Element
{
    /// <summary>
    /// Runs on its own thread, splitting the byte stream into framed messages and handing each one
    /// to the buffer.
    /// </summary>
    class Receiver
    {
        TcpClient tcpclient;
    	IBuffer msgBuffer;

        public Receiver(TcpClient tcpClient, IBuffer buffer) {
            Tcpclient = tcpClient;
            MsgBuffer = buffer;
        }

        public TcpClient Tcpclient
        {
            get { return tcpclient; }
            set { tcpclient = value; }
        }

        public IBuffer MsgBuffer
        {
            get { return msgBuffer; }
            set { msgBuffer = value; }
        }
        
        public void Receive()
        {
            //Get the access to communication
            NetworkStream netStream = tcpclient.GetStream();

            ActiveWaitingToRCV(netStream);
        }

        /// <summary>
        /// Active Waiting Mode fokus Empfangen
        /// </summary>
        /// <param name="netStream"></param>
        private void ActiveWaitingToRCV(NetworkStream netStream)
        {
            String raw_string = null;
            String rcvBuffer = "";
            int msg_counter = 0;
            
            // Read returns null once the server closes the connection, which ends the thread.
            while ((raw_string = Read(netStream)) != null)
            {
                // Chunks are concatenated because a frame can arrive split across reads, or
                // several frames can arrive in one read.
                rcvBuffer += raw_string;
                
                msg_counter++;
                Console.WriteLine("received message " + msg_counter + ", inclusive rcvBuffer");
                Console.WriteLine(rcvBuffer);

                //check for BEGIN Msg
                Boolean endedChecking = false;
                // Frames are taken only while rcvBuffer starts with a begin line.
                String regexBeginMsg = "^begin:[0-9]+\\r\\n";

                while (new Regex(regexBeginMsg).IsMatch(rcvBuffer) && !endedChecking)
                {
                    Match beginMsg = new Regex(regexBeginMsg).Match(rcvBuffer);
                
                    // Drops "begin:" (6 chars) but keeps the digits and CRLF, so "begin:12\r\n"
                    // gives "12\r\n" and the end pattern becomes "end:12\r\n".
                    String messageLength = beginMsg.ToString().Remove(0,6);
                
                    //check for END Msg
                    String regexEndMsg = "end:" + messageLength;
                    if (new Regex(regexEndMsg).IsMatch(rcvBuffer))
                    {
                        //get the whole message
                        Match endMsg = new Regex(regexEndMsg).Match(rcvBuffer);
                        int endIndex = endMsg.Index;
                        int endLength = endMsg.Length;

                        int msgEnd = endIndex+endLength;
                    
                        // The frame runs from index 0 through the end marker, begin line included;
                        // the rest stays for the next pass.
                        String msgToGo = rcvBuffer.Substring(0, msgEnd);
                    
                        //remove message from rcvBuffer
                        rcvBuffer = rcvBuffer.Remove(0, msgEnd);
                    
                        // Waits in 10 ms steps while the buffer is full, because Append would
                        // discard the frame.
                        while (msgBuffer.IsFull())
                        {
                            Thread.Sleep(10);
                        }
                        //pass to buffer
                        msgBuffer.Append(msgToGo);


                        Console.WriteLine("message complete"); //then search next message

                    }
                    else
                    {
                        // An incomplete frame stays in rcvBuffer and is retried after the next
                        // read.
                        endedChecking = true;
                        Console.WriteLine("no END found, message not complete");
                        //message not complete yet
                    }
                }
                Console.WriteLine("all complete messages extracted or no valid begin or end found");
            }
        }

        /// <summary>
        /// Read Data from Stream
        /// </summary>
        /// <param name="netStream"></param>
        private String Read(NetworkStream netStream)
        {            
            String toRead = null;
            // Each call decodes at most 256 bytes as UTF-8.
            if (netStream.CanRead)
            {
                // Reads NetworkStream into a byte buffer.
                byte[] bytes = new byte[256];

                // Read can return anything from 0 to numBytesToRead. 
                // This method blocks until at least one byte is read.
                int receive_length = netStream.Read(bytes, 0, bytes.Length);

                // A length of 0 means the connection was closed by the host.
                if (receive_length > 0)
                {
                    toRead = Encoding.UTF8.GetString(bytes, 0, receive_length);
                }
            }
            else
            {
                throw new Exception("Network Stream can not be readed");
            }
            return toRead;
        }
    }
}
