using Cognex.DataMan.SDK;
using Cognex.DataMan.SDK.Discovery;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BottomScanCalibrator
{
    /// <summary>
    /// DMcc command
    /// </summary>
    public class BSDmccCommand
    {
        /// <summary>DMcc type of command</summary>
        public DmccType Type;

        /// <summary>DMcc name of command</summary>
        public string CommandName;

        /// <summary>DMcc arguments of command</summary>
        public List<object> Arguments;

        /// <summary>DMcc response of command</summary>
        public DmccResponse Response;

        /// <summary>Binary data appended to DMcc command</summary>
        public byte[] BinaryData;

        /// <summary>Exception thrown during sending command</summary>
        public Exception CaughtException;

        /// <summary>Delay to apply after sending command</summary>
        public int Delay;

        /// <summary>Status of command</summary>
        public DmccStatus Status;

        /// <summary>Display text for command</summary>
        public string DisplayText;

        /// <summary>
        /// Constructor of DMcc command
        /// </summary>
        public BSDmccCommand(DmccType type, string commandName, params object[] arguments)
        {
            Type = type;
            CommandName = commandName;
            Arguments = new List<object>();
            // Calling with no arguments leaves the list empty, not null, so ToString needs no null
            // check here.
            Arguments.AddRange(arguments);
            Status = DmccStatus.Unsent;
        }

        /// <summary>
        /// Add binary data to DMcc command
        /// </summary>
        public void AddBinaryData(byte[] bytes)
        {
            // Replaces any earlier payload; passing null removes it from the text.
            BinaryData = bytes;
        }

        /// <summary>
        /// When DMcc command is sent, a delay will be added after.
        /// </summary>
        public void AddDelayAfterSending(int delay_ms)
        {
            // Replaces any earlier delay rather than adding to it.
            Delay = delay_ms;
        }

        /// <summary>
        /// Return DMcc as text
        /// </summary>
        public override string ToString()
        {
            // Types other than Get and Set get no prefix, so the line starts with the command
            // name.
            string type = "";
            switch (Type)
            {
                case DmccType.Get:
                    type = "GET>";
                    break;
                case DmccType.Set:
                    type = "SET>";
                    break;
            }

            string dmccText = type;
            dmccText += CommandName;


            // Each argument adds a space then its text; a null argument still adds the space but
            // no text, so "SET>" + "X" with args 1 and null gives "SET>X 1 ".
            dmccText = Arguments.Aggregate(dmccText, (current, arg) => current + (" " + (arg?.ToString())));
            if (BinaryData != null)
            {
                // Only the payload length is shown, not its bytes, so a 512-byte payload renders
                // as " 512".
                dmccText += " " + BinaryData.Length;
            }

            return dmccText;
        }
    }
}
