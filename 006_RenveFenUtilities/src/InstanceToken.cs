/*
 * Carries one running instance's identity (instance id, user id, session id, machine name,
 * database version) as a mutable value type. The public settable properties and the read-only
 * interface view both read the same five fields. A shared Empty value is built once in the static
 * constructor, which also obtains the type's logger.
 */
namespace RenveFen.Utilities {

    using System;
    using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// Being a struct, each assignment or pass by value copies all five fields, so setting a
    /// property on a copy leaves the original unchanged.
    /// </summary>
    public struct InstanceToken : IInstanceTokenReadOnly {

        private Guid instanceId;

        private int currentUserId;

        private string sessionId;

        private string machineName;

        private decimal dbVersion;

        /// <summary>
        /// Empty returns a copy of this value, so callers who alter what they receive never change
        /// the stored one.
        /// </summary>
        private static readonly InstanceToken empty;

        private static LoggerAdapter log;

        public Guid InstanceID {
            get {
                return this.instanceId;
            }

            set {
                this.instanceId = value;
            }
        }

        public int CurrentUserID {
            get {
                return this.currentUserId;
            }

            set {
                this.currentUserId = value;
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

        public decimal DBVersion {
            get {
                return this.dbVersion;
            }

            set {
                this.dbVersion = value;
            }
        }

        /// <summary>
        /// These explicit members let code holding only IInstanceTokenReadOnly read the fields
        /// without reaching the setters above.
        /// </summary>
        Guid IInstanceTokenReadOnly.InstanceId => this.instanceId;
        int IInstanceTokenReadOnly.CurrentUserId => this.currentUserId;
        string IInstanceTokenReadOnly.SessionId => this.sessionId;
        string IInstanceTokenReadOnly.MachineName => this.machineName;
        decimal IInstanceTokenReadOnly.DbVersion => this.dbVersion;
        public static InstanceToken Empty {
            get {
                return InstanceToken.empty;
            }
        }
        static InstanceToken() {
            InstanceToken.log = LogManagerAdapter.GetLogger(typeof(InstanceToken));
            // SessionID is left out of the initializer, so Empty's session id stays null rather
            // than string.Empty, unlike MachineName.
            InstanceToken.empty = new InstanceToken() {
                InstanceID = Guid.Empty,
                CurrentUserID = 0,
                MachineName = string.Empty,
                DBVersion = decimal.Zero
            };
        }
    }
}
