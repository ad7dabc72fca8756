/*
 * Builds a checklist of reader wrappers. Readers already in use start checked, and one virtual
 * reader (a wrapper with no system info) is offered when none is in use. Readers found by network
 * discovery are appended unchecked, with each result marshalled onto the UI thread. Closing with
 * OK turns the checked items into SystemsToUse, and flags and remembers every in-use reader left
 * unchecked.
 */
using BottomScanCalibrator;
using Cognex.DataMan.SDK.Discovery;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
    /// <summary>
    /// Lists the readers in use, the readers found on the network and a virtual reader; the
    /// checked ones are the systems to use.
    /// </summary>
    public class EditDevicesDialog : Form
    {
        // Readers taken out of use in earlier edits; found again, they come back marked WasDeleted.
        private static readonly List<BSSystemInfoWrapper> removed = new List<BSSystemInfoWrapper>();
        /// <summary>
        /// The caller's list; the dialog never changes its membership, only the WasDeleted flag of
        /// readers dropped from it.
        /// </summary>
        private readonly List<BSSystemInfoWrapper> inUse;
        private readonly EthSystemDiscoverer discoverer = new EthSystemDiscoverer();
        private readonly CheckedListBox readerList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, FormattingEnabled = true };

        public List<BSSystemInfoWrapper> SystemsToUse { get; private set; } = new List<BSSystemInfoWrapper>();

        public EditDevicesDialog(List<BSSystemInfoWrapper> systemsInUse)
        {
            inUse = systemsInUse;
            Text = "Edit devices";
            ClientSize = new Size(420, 320);
            StartPosition = FormStartPosition.CenterParent;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var find = new Button { Text = "Discover" };
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.AddRange(new Control[] { cancel, ok, find });
            Controls.Add(readerList);
            Controls.Add(bar);
            AcceptButton = ok;
            CancelButton = cancel;
            readerList.Format += (s, e) => { if (((BSSystemInfoWrapper)e.ListItem).SystemInfo == null) e.Value = "Virtual Reader"; };
            foreach (var w in inUse)
                readerList.Items.Add(w, true);
            if (!inUse.Any(w => w.SystemInfo == null))
                readerList.Items.Add(new BSSystemInfoWrapper());
            // Replies may come from another thread; a reader already listed is not added twice.
            discoverer.SystemDiscovered += si => BeginInvoke((Action)(() =>
            {
                if (readerList.Items.Cast<BSSystemInfoWrapper>().Any(w => w.MacAddress == si.MacAddress))
                    return;
                // A remembered wrapper keeps its state and gets only the new system info; a reader
                // never removed gets a fresh wrapper.
                var wrapper = removed.FirstOrDefault(w => w.MacAddress == si.MacAddress) ?? new BSSystemInfoWrapper();
                wrapper.SystemInfo = si;
                readerList.Items.Add(wrapper);
            }));
            find.Click += (s, e) => discoverer.Discover();
            // Starting discovery on Load rather than in the constructor means the window handle
            // exists, which BeginInvoke needs.
            Load += (s, e) => discoverer.Discover();
            FormClosing += (s, e) =>
            {
                discoverer.Stop();
                if (DialogResult != DialogResult.OK)
                    return;
                SystemsToUse = readerList.CheckedItems.Cast<BSSystemInfoWrapper>().ToList();
                // Example: with A and B in use and only A left checked, SystemsToUse is [A], and B
                // is flagged and kept in removed for later dialogs. On Cancel, SystemsToUse stays
                // an empty list and nothing is flagged.
                foreach (var w in inUse.Except(SystemsToUse))
                {
                    w.WasDeleted = true;
                    removed.Add(w);
                }
            };
        }
    }
}
