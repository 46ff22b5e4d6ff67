using System;
using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Utilities
{
    /// <summary>
    /// A list of saved connections. Change checks ignore the order of the entries.
    /// </summary>
    public class ServerConnectionList : List<ServerConnection>
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConnectionList"/> class.
        /// </summary>

        #region Constructor
        public ServerConnectionList() { }
        #endregion
        #endregion

        #region Methods


        //==============================================================
        // HasChanges( ServerConnectionList target )
        //==============================================================
        /// <summary>
        /// Determine if this instance has changed from the target.
        /// </summary>
        /// <param name="target">The target object containing the values to
        /// check against.</param>
        /// <returns>True if the two objects are different, false if the
        /// two objects are the same.</returns>
        //--------------------------------------------------------------
        public bool HasChanges( ServerConnectionList target )
        {
            // compare the lists
            if ( target.Count != this.Count )
            {
                // A different count is enough to report a change without comparing any entries.
                return true; // not identical
            }

            // Each entry is looked up anywhere in the target by its four saved fields, so
            // reordering alone is not reported as a change. UsingFallbackUrl plays no part in the
            // match.
            foreach ( ServerConnection item in this )
            {
                // SingleOrDefault throws InvalidOperationException if the target holds two entries
                // equal to this item in all four fields.
                var match = target.SingleOrDefault(x => x.FallbackUrl == item.FallbackUrl &&
                                                        x.ServerUrl == item.ServerUrl &&
                                                        x.LastUsedGroup == item.LastUsedGroup &&
                                                        x.LastUsedUserName == item.LastUsedUserName);

                // No entry in the target has the same four values, so the lists differ.
                if ( match is null )
                {
                    return true;
                }
            }

            // if here then the lists are equals
            return false;
        }

        //==============================================================
        // Clone()
        //==============================================================
        /// <summary>
        /// Creates a new ServerConnectionList object that is a deep copy of
        /// the current instance.
        /// </summary>
        /// <returns>A new ServerConnectionList object that is a deep copy of
        /// this instance.</returns>
        //--------------------------------------------------------------
        public ServerConnectionList Clone()
        {
            // create a new object
            ServerConnectionList result = new ServerConnectionList();

            // clone the contents
            result.AddRange( this.Select(x => x.Clone()) );

            // Each element is a new instance from ServerConnection.Clone, so editing the copy
            // leaves this list unchanged. The active-address flag resets to ServerUrl in every
            // copied element.
            return result;
        }
        #endregion
    }
}
