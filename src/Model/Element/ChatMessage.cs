/*
 * Holds one chat message with a numeric sender ID, a display name and the text, all fixed at
 * construction.
 */
using System;

namespace Informatik3.Model.Element
{
    public class ChatMessage
    {
        private int sourceID;
        private String source;
        private String text;

        public ChatMessage(int sourceID, string source, string text)
        {
            this.sourceID = sourceID;
            // A null text is stored as an empty string, so Text never returns null.
            if (text != null)
            {
                this.text = text;
            }
            else
            {
                this.text = "";
            }
            // A null, empty or whitespace name falls back to the ID as text; e.g. sourceID 7 with
            // source " " gives Source "7".
            if (string.IsNullOrWhiteSpace(source))
            {
                this.source = "" + sourceID;
            } else
            {
                this.source = source;
            }
        }

        public int SourceID
        {
            get { return sourceID; }
        }

        public string Source
        {
            get { return source; }
        }

        public string Text
        {
            get { return text; }
        }
    }
}
