using System;
using System.Linq;

namespace Informatik3.Buffer
{
    /// <summary>
    /// FIFO contract for string messages: ExtractMsg returns the oldest message first, and IsFull
    /// and IsEmpty let callers check the state before appending or extracting.
    /// </summary>
    public interface IBuffer
    {
        /// <summary>
        /// Adds a message to the end of the buffer.
        /// </summary>
        /// <param name="message">The message appended to the buffer.</param>
        void Append(String message);

        /// <summary>
        /// Extracts the current message from the beginning of the buffer.
        /// </summary>
        /// <returns>The oldest added message.</returns>
        String ExtractMsg();

        /// <summary>
        /// Checks if the buffer is full.
        /// </summary>
        /// <returns>True if the buffer is full.</returns>
        bool IsFull();

        /// <summary>
        /// Checks if the buffer is empty.
        /// </summary>
        /// <returns>True if the buffer is empty.</returns>
        bool IsEmpty();

    }
}
