/*
 * Builds a queue of DataMan DMCC "set" commands for a camera, sends them in order, and records
 * each one's outcome. The Add…Settings methods turn method arguments into BSDmccCommand objects
 * and append them to one shared list. Arguments left at their "no change" value add no command.
 * SendAll or SendByStatus then sends each queued command through the DataManSystem, marks it OK or
 * Error, raises CommandSent and sleeps for any delay the command carries. Commands stay in the
 * list after sending, so callers can inspect them, format them, resend the failed ones, or clear
 * them by status.
 */
using Cognex.DataMan.SDK;
using Cognex.VisionPro3D;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Threading;

namespace BottomScanCalibrator
{
    public class BSDmccManager
    {
        ///////////////////////////////////////////////////////////////////////////
        // Member Variables
        ///////////////////////////////////////////////////////////////////////////
        #region Member Variables

        private readonly BSCamera _camera;
        /// <summary>
        /// Every queued command is sent through this connection. AddImageSettings also uses it to
        /// query the device while commands are still being queued.
        /// </summary>
        private readonly DataManSystem _dataManSystem;
        /// <summary>
        /// The single ordered queue that all Add methods append to and all Send methods read from.
        /// The order of adding is the order of sending.
        /// </summary>
        private readonly List<BSDmccCommand> _cmds;
        /// <summary>
        /// Backing delegate for the CommandSent event. SendCommand invokes it once per command.
        /// </summary>
        private EventHandler<CommandSentEventArgs> _commandSentHandler;

        #endregion

        /// <summary>
        /// The camera is used only to report its device name; neither argument is checked for null
        /// here.
        /// </summary>
        public BSDmccManager(DataManSystem dataManSystem, BSCamera camera)
        {
            _dataManSystem = dataManSystem;
            _camera = camera;
            _cmds = new List<BSDmccCommand>();
        }

        ///////////////////////////////////////////////////////////////////////////
        // Accessors & Events
        ///////////////////////////////////////////////////////////////////////////
        #region Accessors & Events

        public List<BSDmccCommand> Commands => _cmds;
        /// <summary>
        /// Each of these filtered properties builds a new list on every call, so adding to or
        /// removing from the result does not change the queue. The command objects themselves are
        /// shared with the queue.
        /// </summary>
        public List<BSDmccCommand> UnsentCommands => Commands.Where(c => c.Status == DmccStatus.Unsent).ToList();
        public List<BSDmccCommand> ErrorCommands => Commands.Where(c => c.Status == DmccStatus.Error).ToList();
        public List<BSDmccCommand> OKCommands => Commands.Where(c => c.Status == DmccStatus.OK).ToList();
        public string CameraDeviceName => _camera.DeviceName;

        /// <summary>
        /// The add and remove accessors forward to the private delegate so that SendCommand can
        /// raise the event directly.
        /// </summary>
        public event EventHandler<CommandSentEventArgs> CommandSent
        {
            add { _commandSentHandler += value; }
            remove { _commandSentHandler -= value; }
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////////
        // Public Members
        ///////////////////////////////////////////////////////////////////////////
        #region Public Members

        public void ClearAll()
        {
            // Remove any existing commands from the queue
            Commands.Clear();
        }

        /// <summary>
        /// Removes every command that currently has the given status, for example clearing the OK
        /// commands after a successful send so that only failures remain.
        /// </summary>
        public void ClearByStatus(DmccStatus dmccStatus)
        {
            // Remove commands from the queue
            Commands.RemoveAll(c => c.Status == dmccStatus);
        }

        /// <summary>
        /// Iterates the live queue, so a CommandSent handler must not add or remove commands during
        /// this call, or the enumeration throws.
        /// </summary>
        public void SendAll()
        {
            // Send all queued commands
            SendCommands(Commands);
        }

        /// <summary>
        /// The status filter is copied to a list before sending. Status changes made while sending
        /// therefore do not change which commands are sent, so SendByStatus(Error) retries exactly
        /// the commands that had failed when it was called.
        /// </summary>
        public void SendByStatus(DmccStatus dmccStatus)
        {
            // Send all commands with the specified status
            List<BSDmccCommand> cmds = Commands.Where(c => c.Status == dmccStatus).ToList();
            SendCommands(cmds);
        }

        /// <summary>
        /// Sends a list of BSDmccCommand objects.
        /// </summary>
        /// <param name="commands"></param>
        private void SendCommands(List<BSDmccCommand> commands)
        {
            // Send the commands, stopping after five errors
            int errorCount = 0;
            // Commands are sent one at a time in list order; each call blocks until its send and
            // any delay have finished.
            foreach (BSDmccCommand cmd in commands)
            {
                SendCommand(cmd);
                // Status is read after SendCommand has set it to OK or Error.
                if (cmd.Status == DmccStatus.Error)
                    ++errorCount;

                // The error count is cumulative, not consecutive. If the 2nd, 4th, 6th, 7th and
                // 9th commands fail, sending stops after the 9th, and the commands after it keep
                // their previous status.
                if (errorCount == 5)
                    break;
            }
        }

        /// <summary>
        /// Never throws for a send failure; the exception is stored on the command instead.
        /// </summary>
        private void SendCommand(BSDmccCommand c)
        {
            try
            {
                // Send the command now
                c.Response = (c.BinaryData != null) ? _dataManSystem.SendCommand(c.ToString(), c.BinaryData) : _dataManSystem.SendCommand(c.ToString());
                c.Status = DmccStatus.OK;
            }
            catch (Exception e)
            {
                // The exception is kept on the command so that callers can report it later, for
                // example through the result set.
                c.Status = DmccStatus.Error;
                c.CaughtException = e;
            }
            finally
            {
                // Raise the CommandSent event and handle the delay
                var handler = _commandSentHandler;
                // The handler is copied to a local first, so a subscriber removed on another
                // thread cannot turn it null between the check and the call. The event fires for
                // OK and Error alike.
                handler?.Invoke(this, new CommandSentEventArgs(c));
                // The delay runs whether or not the send succeeded. AddPTPSettings relies on it so
                // that later commands wait for the connection to recover.
                if (c.Delay > 0)
                    Thread.Sleep(c.Delay);
            }
        }

        public string FormatCommands()
        {
            // One line per queued command, using each command's ToString, in queue order; an empty
            // queue gives an empty string.
            return string.Join(Environment.NewLine, Commands);
        }

        public BSDmccManagerResultSet GetResultSet()
        {
            // When there is no DataManSystem, the state is reported as Disconnected instead of
            // being read from the connector.
            return new BSDmccManagerResultSet(Commands, CameraDeviceName, _dataManSystem?.Connector.State ?? ConnectionState.Disconnected);
        }

        //////////////////////////////////////////////////////////
        // Settings
        //////////////////////////////////////////////////////////
        #region Settings
        public void AddSettings(
            TriggerType triggerType = TriggerType.NoChange,
            List<int> fov = null,
            IntervalMode intervalMode = IntervalMode.NoChange,
            BSInputType inputType = BSInputType.NoChange,
            DelayType delayType = DelayType.NoChange,
            int onDelayDistance_mm = -1, int offDelayDistance_mm = -1, int gapWidth_mm = 0,
            int interval_um = 0, int encoderRes_um = 0, int encoderDebounceDelay = -1,
            int exposure_us = 0, int decoderTimeout_ms = 0, Status buttonsEnabled = Status.NoChange,
            Status beeperEnabled = Status.NoChange, Status fovEnabled = Status.NoChange, double gain = 0.0, HDRMode hdrMode = HDRMode.NoChange,
            ImageFormat imageFormat = ImageFormat.NoChange, ImageSize imageSize = ImageSize.NoChange,
            Status mirrorVertical = Status.NoChange, Status mirrorHorizontal = Status.NoChange, int customImageBuffer_B = 0,
            byte[]? scriptParams = null, byte[]? scriptContent = null, Status scriptEnabled = Status.NoChange,
            FormatMode formatScriptEnabled = FormatMode.NoChange, byte[]? formatScript = null,
            Status commScriptEnabled = Status.NoChange, byte[]? commScript = null,
            MSMode msMode = MSMode.NoChange, string? msGroupName = null, Status ptpSync = Status.NoChange, Status ptp = Status.NoChange,
            Status ptpSlaveOnly = Status.NoChange)
        {
            // The groups are queued in the order shown, so PTP commands are always sent last. The
            // -1 defaults mean "no change" for the delay distances and debounce, so 0 is a valid
            // value for those. The other numeric defaults of 0 mean "no change".
            AddTriggerSettings(
                                    triggerType, intervalMode, inputType, interval_um, encoderRes_um, encoderDebounceDelay, exposure_us, decoderTimeout_ms,
                                    delayType, onDelayDistance_mm, offDelayDistance_mm,
                                    buttonsEnabled, beeperEnabled
                              );

            AddImageSettings(
                                fovEnabled, fov, gain, hdrMode, imageFormat, imageSize, mirrorVertical, mirrorHorizontal, customImageBuffer_B
                            );

            AddScriptSettings(scriptParams, scriptContent, scriptEnabled);

            AddFormatCommsSettings(
                                        formatScript, formatScriptEnabled, commScript, commScriptEnabled
                                  );

            AddMSSettings(
                            msMode, msGroupName
                         );

            AddPTPSettings(
                            ptpSync, ptp, ptpSlaveOnly
                          );
        }

        /// <summary>
        /// Only arguments different from their "no change" value queue a command. Enums use
        /// NoChange, the interval, resolution, exposure and timeout must be above 0, and the delay
        /// distances and debounce must be 0 or more.
        /// </summary>
        public void AddTriggerSettings(
            TriggerType triggerType, IntervalMode intervalMode, BSInputType inputType,
            int interval_um, int encoderRes_um, int encoderDebounceDelay, int exposure_us, int decoderTimeout_ms,
            DelayType delayType, int startDelayDistance_mm, int endDelayDistance_mm,
            Status buttonsEnabled, Status beeperEnabled
        )
        {
            // Interval, Input & Exposure:
            if (triggerType != TriggerType.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[0], new object[] { (int)triggerType }));
            // Enum values are sent as their integer value, not their name.
            if (intervalMode != IntervalMode.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[9], new object[] { (int)intervalMode }));

            // IO:
            switch (inputType)
            {
                // Each input choice queues the same Trigger[3] setting with the input number 0 to
                // 3, followed by 6 and "on". NoChange and any other value queue nothing.
                case BSInputType.Input0:
                    Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[3], new object[] { 0, 6, "on" }));
                    break;
                case BSInputType.Input1:
                    Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[3], new object[] { 1, 6, "on" }));
                    break;
                case BSInputType.Input2:
                    Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[3], new object[] { 2, 6, "on" }));
                    break;
                case BSInputType.Input3:
                    Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[3], new object[] { 3, 6, "on" }));
                    break;
                default:
                    break;
            }

            if (interval_um > 0)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[10], new object[] { interval_um }));
            if (encoderRes_um > 0)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[12], new object[] { encoderRes_um }));
            if (encoderDebounceDelay > -1)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[13], new object[] { encoderDebounceDelay }));
            if (exposure_us > 0)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[8], new object[] { exposure_us }));
            if (decoderTimeout_ms > 0)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[11], new object[] { decoderTimeout_ms }));

            // Delays:
            if (delayType != DelayType.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[4], new object[] { (int)delayType }));
            // startDelayDistance_mm goes to Trigger[6] and endDelayDistance_mm to Trigger[5];
            // AddSettings passes its on and off delay distances here in that order.
            if (startDelayDistance_mm >= 0)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[6], new object[] { startDelayDistance_mm }));
            if (endDelayDistance_mm >= 0)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[5], new object[] { endDelayDistance_mm }));

            // Buttons/beeper:
            if (buttonsEnabled != Status.NoChange)
            {
                // One buttonsEnabled value sets both Trigger[1] and Trigger[2].
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[1], new object[] { buttonsEnabled == Status.On ? "on" : "off" }));
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[2], new object[] { buttonsEnabled == Status.On ? "on" : "off" }));
            }
            if (beeperEnabled != Status.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Trigger[7], new object[] { beeperEnabled == Status.On ? "on" : "off" }));
        }
        public void AddImageSettings(Status fovEnabled, List<int> fov, double gain, HDRMode hdrMode, ImageFormat imageFormat, ImageSize imageSize, Status mirrorVertical, Status mirrorHorizontal, int customImageBuffer_B)
        {
            // Image:
            if (fovEnabled != Status.NoChange)
            {
                // Check and see if the current setting is the same as what's being sent
                if ((int)fovEnabled != (_dataManSystem.SendCommand(DmccSettings.Image[0]).PayLoad.ToLower() == "on" ? 1 : 0))
                    Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Image[7], new object[] { fovEnabled == Status.On ? "on" : "off" }));
            }
            // A field of view is queued only when exactly four values are given; any other count
            // is ignored without error. The same four values are written to Image[6] and Image[8].
            if (fov != null && fov.Count == 4)
            {
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Image[6], new object[] { fov[0], fov[1], fov[2], fov[3] }));
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Image[8], new object[] { fov[0], fov[1], fov[2], fov[3] }));
            }
            // A gain of 0 or less means no change. The value is sent as text with one decimal and a
            // decimal point in every culture, so 2.35 may round to "2.4" or "2.3".
            if (gain > 0.0)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Image[9], new object[] { gain.ToString("F1", CultureInfo.InvariantCulture) }));
            // Enum-valued image settings are sent as integers, while the on and off settings below
            // are sent as the text "on" or "off".
            if (hdrMode != HDRMode.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Image[10], new object[] { (int)hdrMode }));
            if (imageFormat != ImageFormat.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Image[1], new object[] { (int)imageFormat }));
            if (imageSize != ImageSize.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Image[3], new object[] { (int)imageSize }));
            if (mirrorVertical != Status.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Image[2], new object[] { mirrorVertical == Status.On ? "on" : "off" }));
            if (mirrorHorizontal != Status.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Image[4], new object[] { mirrorHorizontal == Status.On ? "on" : "off" }));

            try
            {
                // If building this command throws InvalidCommandException, a message is printed
                // and no buffer command is queued; the commands queued earlier in this method
                // stay.
                if (customImageBuffer_B != 0)
                    Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Image[12], new object[] { customImageBuffer_B }));
            }
            catch (InvalidCommandException)
            {
                Console.WriteLine("Custom image buffer setting option is not available for this camera.");
            }
        }
        public void AddScriptSettings(
            byte[]? scriptParams,
            byte[]? scriptContent,
            Status scriptEnabled
        )
        {
            // Script
            if (scriptParams != null)
            {
                // Script bytes travel as the command's binary data, so SendCommand uses the binary
                // overload for them.
                BSDmccCommand scriptParamsCmd = new BSDmccCommand(DmccType.Set, DmccSettings.ScriptParams[0]);
                scriptParamsCmd.AddBinaryData(scriptParams);
                Commands.Add(scriptParamsCmd);
            }

            if (scriptContent != null)
            {
                // Script content uses ScriptParams[3], while the parameters use ScriptParams[0];
                // both are queued before the enable setting.
                BSDmccCommand scriptContentCmd = new BSDmccCommand(DmccType.Set, DmccSettings.ScriptParams[3]);
                scriptContentCmd.AddBinaryData(scriptContent);
                Commands.Add(scriptContentCmd);
            }

            try
            {
                // We don't want to send the command to turn off the script enabled
                // for cameras that don't support this option
                if (scriptEnabled != Status.NoChange)
                    Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.ScriptParams[2], new object[] { scriptEnabled == Status.On ? "on" : "off" }));
            }
            catch (InvalidCommandException)
            {
                // Nothing is queued for the enable setting in this case; the parameter and content
                // commands added above remain in the queue.
                Console.WriteLine("Script enabled setting option is not available for this camera.");
            }
        }
        public void AddFormatCommsSettings(
            byte[]? formatScript, FormatMode formatScriptEnabled,
            byte[]? commScript, Status commScriptEnabled
        )
        {
            // Format and Comms:
            if (formatScript != null)
            {
                // The format script is queued before its mode, so the script is uploaded before
                // the mode setting is applied.
                BSDmccCommand formatScriptCmd = new BSDmccCommand(DmccType.Set, DmccSettings.FormatComms[3]);
                formatScriptCmd.AddBinaryData(formatScript);
                Commands.Add(formatScriptCmd);
            }
            if (formatScriptEnabled != FormatMode.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.FormatComms[2], new object[] { (int)formatScriptEnabled }));
            if (commScript != null)
            {
                // Likewise, the comm script is uploaded before its enable setting.
                BSDmccCommand commScriptCmd = new BSDmccCommand(DmccType.Set, DmccSettings.FormatComms[5]);
                commScriptCmd.AddBinaryData(commScript);
                Commands.Add(commScriptCmd);
            }
            if (commScriptEnabled != Status.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.FormatComms[4], new object[] { commScriptEnabled == Status.On ? "on" : "off" }));
        }
        public void AddMSSettings(
            MSMode msMode,
            string? msGroupName
        )
        {
            // Multi-Scan Mode:
            if (msMode != MSMode.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Multiscan[0], new object[] { (int)msMode }));
            // The group name is wrapped in double quotes, so an empty string is still sent, as two
            // quote marks.
            if (msGroupName != null)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Multiscan[2], new object[] { "\"" + msGroupName + "\"" }));
        }
        public void AddPTPSettings(
            Status ptpSync,
            Status ptp,
            Status ptpSlaveOnly
        )
        {
            // PTP:
            if (ptp != Status.NoChange)
            {
                // PTP is always turned off first, even when "off" is the requested value. The 800
                // ms sleep after this command runs inside SendCommand before the next command is
                // sent.
                BSDmccCommand ptpCmd = new BSDmccCommand(DmccType.Set, DmccSettings.Ptp[2], new object[] { "off" });
                ptpCmd.AddDelayAfterSending(800); // wait 800ms since PTP connection will drop, then the rest of commmands will be processed
                Commands.Add(ptpCmd);
                // Then the requested value is sent, so turning PTP on or off always queues two
                // Ptp[2] commands.
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Ptp[2], new object[] { ptp == Status.On ? "on" : "off" }));
            }
            // Slave-only and sync are queued after the PTP on/off pair, so they are sent only
            // after the delay has passed.
            if (ptpSlaveOnly != Status.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Ptp[3], new object[] { ptpSlaveOnly == Status.On ? "on" : "off" }));
            if (ptpSync != Status.NoChange)
                Commands.Add(new BSDmccCommand(DmccType.Set, DmccSettings.Ptp[1], new object[] { ptpSync == Status.On ? "on" : "off" }));
        }
        #endregion Settings
        #endregion Public Members
    }
}
