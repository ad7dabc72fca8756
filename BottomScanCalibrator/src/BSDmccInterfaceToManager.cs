/*
 * Declares two plain data carriers: event arguments for a sent command, and a result set that
 * bundles a command list with a device name, creation time and connection state.
 */
using Cognex.DataMan.SDK;
using System;
using System.Collections.Generic;

namespace BottomScanCalibrator
{
    public class CommandSentEventArgs : EventArgs
    {
        public CommandSentEventArgs(BSDmccCommand command)
        {
        }
    }


    public class BSDmccManagerResultSet
    {
        public readonly List<BSDmccCommand> Commands;
        public readonly string DeviceName;
        public readonly DateTime Timestamp;
        public readonly ConnectionState ConnectionStateAtConstruction;

        /// <summary>
        /// The list reference is kept as given, not copied, so later edits to that list show
        /// through Commands; Timestamp is the local clock time taken at construction.
        /// </summary>
        public BSDmccManagerResultSet(List<BSDmccCommand> commands, string deviceName, ConnectionState connectionState)
        {
            Commands = commands;
            DeviceName = deviceName;
            Timestamp = DateTime.Now;
            ConnectionStateAtConstruction = connectionState;
        }
    }
}
