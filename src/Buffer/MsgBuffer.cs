using System;
using System.Collections;
using System.Diagnostics.Contracts;
using System.Linq;

/*
 * Klasse ist Thread-sicher
 */
namespace Informatik3.Buffer
{
    /// <summary>
    /// Bounded FIFO of message strings; Enqueue and Dequeue run under a lock on this instance.
    /// </summary>
    public class MsgBuffer : IBuffer
    {
        private Queue messages;
        private readonly int maxMsgs;
        
        /// <summary>
        /// Buffer, sollte zwischen 0 und 50 sein (min 1 max 49)
        /// </summary>
        /// <param name="msgCount">Max Anzahl an Nachrichten</param>
        public MsgBuffer(int msgCount)
        {
            // Capacity must be 1 to 49; anything else, including 0, negatives and 50, falls back
            // to 49.
            if (msgCount > 0 && msgCount < 50)
            {
                messages = new Queue(msgCount);
                maxMsgs = msgCount;
            }
            else
            {
                messages = new Queue(49);
                maxMsgs = 49;
            }
        }
        /// <summary>
        /// Liefert die maximale Anzahl an Nachrichten zurück
        /// </summary>
        /// <returns>maxMsgs (max Anzahl Messages)</returns>
        public int MaxMsgs
        {
            get
            {
                return maxMsgs;
            }
        }
        /// <summary>
        /// Liefert die Nachrichten des Buffers
        /// der Type Queue
        /// </summary>
        /// <returns>
        /// messages (Nachrichten)
        /// </returns>
        public Queue Messages
        {
            get
            {
                // Returns the queue itself, not a copy.
                return messages;
            }
        }

        /// <summary>
        /// Fügt eine Nachricht am Ende dem Buffer hinzu(Queue)
        /// </summary>
        /// <param name="message">Nachricht</param>
        public void Append(String message)
        {
            try
            {
                // A full buffer, a null message or an empty message drops the message without an
                // error, so a caller that must not lose data waits on IsFull first, as the
                // receiver does.
                if (!IsFull() && message != null && message.Length > 0)
                    lock (this)
                    {
                        messages.Enqueue(message);
                    }
            }
            catch (Exception)
            {
                //append die neue Message nicht an
            }
        }

        /// <summary>
        /// Entnimmt dem Buffer (Queue) die erste Nachricht
        /// und gibt sie zurück
        /// wirft eine Exception wenn Buffer leer ist
        /// </summary>
        /// <returns>message (Nachricht)</returns>
        public String ExtractMsg()
        {

            string message = "";
            try
            {
                if (IsEmpty())
                {
                    // An empty buffer is reported by exception, so callers check IsEmpty first or
                    // catch.
                    throw new Exception("The Buffer is currently empty. Add a message before trying to extract one from the Buffer.");
                }
                else
                {
                    lock (this)
                    {
                        message = (String)messages.Dequeue();
                        return message;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Liefert true wenn der Buffer keine Nachricht enthält
        /// false wenn einne Nachricht vorhanden ist
        /// </summary>
        /// <returns>leere der Nachrichten</returns>
        public bool IsEmpty()
        {
            return messages.Count == 0;
        }

        /// <summary>
        /// Liefert true wenn der Buffer mit Nachrichten gefüllt ist
        /// false wenn der Buffer nicht gefüllt ist
        /// </summary>
        /// <returns>true/false ob der Buffer voll ist</returns>
        public bool IsFull()
        {
            // Equality is enough here because Append never enqueues once Count has reached
            // maxMsgs.
            return messages.Count == maxMsgs;
        }

        [ContractInvariantMethod]
        protected void ObjectInvariant()
        {
        }
    }
}
