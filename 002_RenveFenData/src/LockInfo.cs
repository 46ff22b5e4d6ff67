/*
 * Holds the identifying details of one lock as a mutable record: which calculation and item it
 * covers, which screen, instance, session, machine and user hold it, plus a dummy flag and
 * once-off tracking. Every property reads and writes its backing field directly with no
 * validation, so callers own consistency, and ToString gives a compact one-line form of the
 * ownership details.
 */
namespace RenveFen.Data
{
    using System;
    using RenveFen.Tracer.Serilog.Adapters;
    public class LockInfo
    {
        private System.Guid lockId;
        private string calculationType;
        private long itemId;
        /// <summary>
        /// Nullable so that an unset state stays distinct from an explicit true or false; it
        /// defaults to null.
        /// </summary>
        private System.Nullable<bool> dummyLock;
        private string screen;
        private System.Guid instanceId;
        private string sessionId;
        private string machineName;
        private int userId;
        private bool onceOff;
        /// <summary>
        /// A plain counter starting at zero; nothing here increments it or ties it to OnceOff.
        /// </summary>
        private int onceOffCallCount;
        public System.Guid LockID {
            get {
                return this.lockId;
            }
            set {
                this.lockId = value;
            }
        }
        public string CalculationType {
            get {
                return this.calculationType;
            }
            set {
                this.calculationType = value;
            }
        }
        public long ItemID {
            get {
                return this.itemId;
            }
            set {
                this.itemId = value;
            }
        }
        public System.Nullable<bool> isDummyLock {
            get {
                return this.dummyLock;
            }
            set {
                this.dummyLock = value;
            }
        }
        public string Screen {
            get {
                return this.screen;
            }
            set {
                this.screen = value;
            }
        }
        public System.Guid InstanceID {
            get {
                return this.instanceId;
            }
            set {
                this.instanceId = value;
            }
        }
        public string SessionID {
            get {
                return this.sessionId;
            }
            set {
                this.sessionId = value;
            }
        }
        public string MachineName {
            get {
                return this.machineName;
            }
            set {
                this.machineName = value;
            }
        }
        public int UserID {
            get {
                return this.userId;
            }
            set {
                this.userId = value;
            }
        }
        public bool OnceOff {
            get {
                return this.onceOff;
            }
            set {
                this.onceOff = value;
            }
        }
        public int OnceOffCallCount {
            get {
                return this.onceOffCallCount;
            }
            set {
                this.onceOffCallCount = value;
            }
        }
        /// <summary>
        /// Writes eight fields inside parentheses, separated by colons, with GUIDs in B format with
        /// braces, e.g. ({...}:Calc:42:Screen:{...}:s1:HOST:7). The dummy and once-off fields are
        /// left out, and null strings show as empty segments.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "({0}:{1}:{2}:{3}:{4}:{5}:{6}:{7})",
                LockID.ToString("B"),
                this.CalculationType,
                ItemID,
                Screen,
                InstanceID.ToString("B"),
                SessionID,
                MachineName,
                UserID);
        }
        /// <summary>
        /// Static, so one logger instance is shared by every LockInfo.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(LockInfo));
    }
}
