using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraBars;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using RenveFen.Data.Pricing;
using RenveFen.Helpers.Objects;
using RenveFen.Presenters;
using RenveFen.Properties;
using RenveFen.Utilities;
using RenveFen.Views;

namespace RenveFen.Helpers
{
    /// <summary>
    /// Helpful methods for building menus
    /// </summary>
    public static class MenuStripHelper
    {
        #region UserInRole
        /// <summary>
        /// Checks to see if a user has any one of the specified roles
        /// </summary>
        /// <param name="p_Roles">The actual roles as provided by the XML SiteMap file
        /// Multiple roles are provided comma-deliminated.
        /// - Match one or more roles, use a comma
        /// - Match all roles for a user, use *
        /// - Match to users who aren't logged in, use #
        /// </param>
        /// <returns>True if the user has one of the listed roles</returns>
        private static bool UserInRole(string p_Roles)
        {
            // Roles are matched exactly after splitting on commas, so "Admin, User" tests " User"
            // with its leading space; the first matching entry wins.
            foreach (var role in p_Roles.Split(','))
            {
                if (role == "*")
                {
                    return true;
                }
                else if (role == "#" && !Program.IsLoggedIn)
                {
                    return true;
                }

                // Without a role list only the "*" and "#" markers can grant access.
                if (Program.Roles != null && Program.Roles.Contains(role))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region FindEventsByName
        /// <summary>
        /// Binds or unbinds the receiver's handler methods to the sender's events by name
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="receiver">Receiving object</param>
        /// <param name="bind">true to bind events, false to unbind</param>
        /// <param name="handlerPrefix">Event handler prefix</param>
        /// <param name="handlerSuffix">Event handler suffix</param>
        private static void FindEventsByName(object sender, object receiver, bool bind, string handlerPrefix, string handlerSuffix)
        {
            var senderType = sender.GetType();
            string eventName;
            var events = senderType.GetEvents();
            var receiverType = receiver.GetType();
            foreach (var eventInfo in events)
            {
                eventName = handlerPrefix + eventInfo.Name + "_" + handlerSuffix;
                // Handlers are found by name as prefix + event name + "_" + suffix, ignoring case
                // and searching only non-public instance methods; for event ItemClick and id Save
                // the name is MenuItemOnItemClick_Save.
                var mi = receiverType.GetMethod(eventName, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (mi != null)
                {
                    // Unbinding builds a new delegate over the same target and method, which
                    // compares equal to the one added, so removal finds it.
                    var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, receiver, mi.Name);
                    if (bind)
                    {
                        eventInfo.AddEventHandler(sender, handler);
                    }
                    else
                    {
                        eventInfo.RemoveEventHandler(sender, handler);
                    }
                }
            }
        }
        #endregion

        #region PopulateMenuStrip
        /// <summary>
        /// Populates the Main Menu Bar on the form using the Site Map XML resource
        /// </summary>
        /// <param name="bar">Bar to populate</param>
        /// <param name="receiver">Object to register method calls on</param>
        public static void PopulateMenuStrip(Bar bar, object receiver)
        {
            var siteMapXADoc = new XmlDocument();
            var siteMapFileXA = new MemoryStream(Resources.Menu);
            siteMapXADoc.Load(siteMapFileXA);

            // Reset clears any existing items so repeated calls do not duplicate menus.
            bar.Reset();
            var rootNodes = siteMapXADoc.GetElementsByTagName("siteMapRootNode");
            foreach (XmlNode rootNode in rootNodes)
            {
                var rootNodeIdAttribute = rootNode.Attributes["id"];
                var rootNodeTitleAttribute = rootNode.Attributes["title"];
                // Every root node must carry id, title and roles attributes; a missing one gives a
                // null reference here.
                if (UserInRole(rootNode.Attributes["roles"].Value))
                {
                    var barSubItem = new BarSubItem(bar.Manager, rootNodeTitleAttribute.Value) { Tag = rootNodeIdAttribute.Value };
                    bar.AddItem(barSubItem);

                    AddNode(rootNode, barSubItem, receiver);
                }
            }
        }
        #endregion

        #region AddNode
        /// <summary>
        /// Recursive method to populate the menu structure
        /// </summary>
        /// <param name="node">Current SiteMap Xml Node Array</param>
        /// <param name="barSubItem">Current sub menu to attach various menu items</param>
        /// <param name="receiver">Object to register method calls on</param>
        private static void AddNode(XmlNode node, BarSubItem barSubItem, object receiver)
        {
            // A separator is never drawn as an item; it marks the next visible item to begin a
            // group, so several separators in a row yield one group line and a trailing one yields
            // none.
            bool previousNodeIsSeparator = false;

            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Comment)
                {
                    var idAttribute = childNode.Attributes["id"];
                    var titleAttribute = childNode.Attributes["title"];
                    var descriptionAttribute = childNode.Attributes["description"];
                    var rolesAttribute = childNode.Attributes["roles"];
                    var shortcutAttribute = childNode.Attributes["shortcut"];

                    // Child nodes other than comments need id, title, description and roles
                    // attributes, since each is read without a null check.
                    if (idAttribute.Value == "-")
                    {
                        if (UserInRole(rolesAttribute.Value))
                        {
                            previousNodeIsSeparator = true;
                        }
                    }
                    else if (UserInRole(rolesAttribute.Value))
                    {
                        BarItem barSubSubItem = null;
                        // Any node with children becomes a submenu and is never bound as a
                        // clickable button.
                        if (childNode.HasChildNodes)
                        {
                            barSubSubItem = new BarSubItem(barSubItem.Manager, titleAttribute.Value);
                        }
                        else
                        {
                            barSubSubItem = new BarButtonItem(barSubItem.Manager, titleAttribute.Value);
                        }

                        barSubSubItem.Hint = descriptionAttribute.Value;
                        barSubSubItem.Tag = idAttribute.Value;
                        if (shortcutAttribute != null)
                        {
                            try
                            {
                                // A shortcut that fails to parse is ignored and the item is still
                                // added without one.
                                var keyFilter = shortcutAttribute.Value.ParseAsEnum<Keys>();
                                barSubSubItem.ItemShortcut = new BarShortcut(keyFilter);
                            }
                            catch (ArgumentException)
                            {

                            }

                        }
                        barSubItem.AddItem(barSubSubItem);
                        if (previousNodeIsSeparator)
                        {
                            previousNodeIsSeparator = false;
                            // Links exist only after AddItem, which is why the group break is set
                            // after adding.
                            barSubSubItem.Links[0].BeginGroup = true;
                        }

                        // Handlers are bound before recursing, so a parent's handlers are in place
                        // before its children are built.
                        FindEventsByName(barSubSubItem, receiver, true, "MenuItemOn", idAttribute.Value);

                        if (childNode.HasChildNodes)
                        {
                            AddNode(childNode, (BarSubItem)barSubSubItem, receiver);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
