/*
 * Wraps a reader's Ethernet discovery info so that it can be absent, marked as deleted and
 * compared by identity. Its equality operators and MacAddress all treat a missing wrapper or
 * missing info as empty.
 */
using System;
using Cognex.DataMan.SDK.Discovery;

namespace BottomScanCalibrator
{
    public class BSSystemInfoWrapper
    {
        private EthSystemDiscoverer.SystemInfo _info;

        public EthSystemDiscoverer.SystemInfo SystemInfo
        {
            get { return _info; }
            set { _info = value; }
        }

        /// <summary>
        /// Set when the reader was removed from the list of readers in use.
        /// </summary>
        public bool WasDeleted { get; set; }

        public long MacAddress {
            // Gives 0 when no discovery info is set, so callers never need a null check.
            get { return SystemInfo?.MacAddress ?? 0; }
        }

        public override String ToString() {
            return SystemInfo != null ? SystemInfo.ToString() : "N/A";
        }

        /// <summary>
        /// Two wrappers are equal only when they hold the very same SystemInfo instance. A null
        /// wrapper on either side counts as one with no info, so null equals an empty wrapper.
        /// ReferenceEquals avoids calling this operator again.
        /// </summary>
        public static bool operator ==(BSSystemInfoWrapper lhs, BSSystemInfoWrapper rhs) {
            EthSystemDiscoverer.SystemInfo lhsInfo = ReferenceEquals(lhs, null) ? null : lhs.SystemInfo;
            return ReferenceEquals(lhsInfo, (rhs ?? new BSSystemInfoWrapper()).SystemInfo);
        }

        public static bool operator !=(BSSystemInfoWrapper lhs, BSSystemInfoWrapper rhs) {
            EthSystemDiscoverer.SystemInfo lhsInfo = ReferenceEquals(lhs, null) ? null : lhs.SystemInfo;
            // Same identity test as == above, negated.
            return !ReferenceEquals(lhsInfo, (rhs ?? new BSSystemInfoWrapper()).SystemInfo);
        }
    }
}
