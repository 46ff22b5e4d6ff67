/*
 * Builds a DevExpress bar menu from the XML held in Resources.Menu, keeping only the entries the
 * current user's roles allow. PopulateMenuStrip reads each siteMapRootNode element into a
 * top-level sub-menu, then AddNode walks that element's children recursively and creates sub-menus
 * or buttons. Role checks go through UserInRole, which reads Program.IsLoggedIn and Program.Roles.
 * Each created item is wired to the receiver by FindEventsByName, which binds the item's events to
 * receiver methods whose names follow a fixed pattern. Ids in the ignore list are dropped together
 * with their whole subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraBars;
using RenveFen.Client.Properties;
using RenveFen.Tracer.Serilog.Adapters;
using EH = RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Client.Helpers
{
    #region Namespace Pragmas
    #endregion

    public static class MenuStripHelper
    {
        #region Static Fields and Constants
        private static readonly LoggerAdapter MenuStripHelperTracer = LogManagerAdapter.GetLogger(typeof(MenuStripHelper));
        #endregion

        #region Static Functions

        /// <summary>
        /// Takes a comma-separated role list and returns true on the first token that matches. "*"
        /// matches everyone, "#" matches only a user who is not logged in, and any other token must
        /// appear in Program.Roles. Tokens are not trimmed, so "Admin, User" tests " User" with its
        /// leading space. For example, "Admin,#" is true for a logged-out user or for one holding
        /// Admin.
        /// </summary>
        private static bool UserInRole(string p_Roles)
        {
            MenuStripHelperTracer.TraceEnter($"{nameof(UserInRole)}({nameof(p_Roles)})", ("traceLevel", $"{EH.TraceLevel.Detailed:d}"));
            try
            {
                foreach (var role in p_Roles.Split(','))
                {
                    if (role == "*") { MenuStripHelperTracer.TraceLeave(null, true); return true; }
                    if (role == "#" && !Program.IsLoggedIn) { MenuStripHelperTracer.TraceLeave(null, true); return true; }
                    if (Program.Roles != null && Program.Roles.Contains(role)) { MenuStripHelperTracer.TraceLeave(null, true); return true; }
                }
                MenuStripHelperTracer.TraceLeave(null, false);
                return false;
            }
            catch (Exception exception)
            {
                MenuStripHelperTracer.TraceException(exception);
                throw;
            }
        }

        /// <summary>
        /// Binds (or, when bind is false, unbinds) each public event of sender to a receiver method
        /// found by name.
        /// </summary>
        private static void FindEventsByName(object sender, object receiver, bool bind, string handlerPrefix, string handlerSuffix)
        {
            MenuStripHelperTracer.TraceEnter($"{nameof(FindEventsByName)}({nameof(sender)}, {nameof(receiver)}, {nameof(bind)}, {nameof(handlerPrefix)}, {nameof(handlerSuffix)})", ("traceLevel", $"{EH.TraceLevel.Detailed:d}"));
            try
            {
                EventInfo[] eventInfo = sender.GetType().GetEvents();
                Type receiverType = receiver.GetType();

                foreach (EventInfo imethod in eventInfo)
                {
                    // For example, event ItemClick with prefix "MenuItemOn" and suffix "FileOpen"
                    // gives "MenuItemOnItemClick_FileOpen".
                    string handlerName = handlerPrefix + imethod.Name + "_" + handlerSuffix;
                    // The lookup ignores case and only finds non-public instance methods, so
                    // public handlers are not picked up. Events with no matching method are
                    // skipped.
                    MethodInfo method = receiverType.GetMethod(handlerName, BindingFlags.NonPublic | BindingFlags.IgnoreCase | BindingFlags.Instance);
                    if (method == null) continue;
                    // The delegate is built from the name as actually found, so the handler's
                    // casing is what gets bound. A handler whose signature does not fit the
                    // event's delegate type makes CreateDelegate throw ArgumentException, which is
                    // logged and rethrown.
                    Delegate d = Delegate.CreateDelegate(imethod.EventHandlerType, receiver, method.Name);

                    if (bind)
                    {
                        imethod.AddEventHandler(sender, d);
                    }
                    else
                    {
                        // Removing works with a newly created delegate because delegates with the
                        // same target and method compare equal.
                        imethod.RemoveEventHandler(sender, d);
                    }
                }
            }
            catch (Exception exception)
            {
                MenuStripHelperTracer.TraceException(exception);
                throw;
            }
            MenuStripHelperTracer.TraceLeave();
        }

        /// <summary>
        /// Every siteMapRootNode element must carry id, title and roles attributes; a missing one
        /// makes the attribute null and the .Value access throws.
        /// </summary>
        public static void PopulateMenuStrip(Bar bar, object receiver, List<string> menuItemIdsToIgnore = null)
        {
            MenuStripHelperTracer.TraceEnter($"{nameof(PopulateMenuStrip)}({nameof(bar)}, {nameof(receiver)}, {nameof(menuItemIdsToIgnore)})", ("traceLevel", $"{EH.TraceLevel.Publics:d}"));
            try
            {
                // A null ignore list becomes an empty one, so AddNode can call Contains without
                // checking for null.
                if (menuItemIdsToIgnore == null) menuItemIdsToIgnore = new List<string>();
                var configuration = new XmlDocument();
                var ms = new System.IO.MemoryStream(Resources.Menu);
                configuration.Load(ms);

                bar.Reset();

                // GetElementsByTagName matches siteMapRootNode elements at any depth in document
                // order, and each match becomes one top-level entry.
                foreach (XmlNode childNode in configuration.GetElementsByTagName("siteMapRootNode"))
                {
                    var nodeAttribute = childNode.Attributes["id"];
                    var titleAttribute = childNode.Attributes["title"];
                    var rolesAttribute = childNode.Attributes["roles"];

                    // The ignore list is checked before the role test, so an ignored root is
                    // dropped whatever roles it allows.
                    if (menuItemIdsToIgnore.Contains(nodeAttribute.Value)) continue;
                    if (!UserInRole(rolesAttribute.Value)) continue;

                    // Tag holds the XML id so the created menu item can be traced back to its
                    // entry.
                    var itemParent = new BarSubItem(bar.Manager, titleAttribute.Value) { Tag = nodeAttribute.Value };
                    var n = itemParent;
                    bar.AddItem(n);
                    AddNode(childNode, n, receiver, menuItemIdsToIgnore);
                }
            }
            catch (Exception exception)
            {
                MenuStripHelperTracer.TraceException(exception);
                throw;
            }
            MenuStripHelperTracer.TraceLeave();
        }

        /// <summary>
        /// Lets callers pass the ids to ignore inline; with no ids the array is empty and nothing
        /// is ignored.
        /// </summary>
        public static void PopulateMenuStrip(Bar bar, object receiver, params string[] menuItemIdsToIgnore)
        {
            MenuStripHelperTracer.TraceEnter($"{nameof(PopulateMenuStrip)}({nameof(bar)}, {nameof(receiver)}, {nameof(menuItemIdsToIgnore)})", ("traceLevel", $"{EH.TraceLevel.Publics:d}"));
            try
            {
                PopulateMenuStrip(bar, receiver, menuItemIdsToIgnore.ToList());
            }
            catch (Exception exception)
            {
                MenuStripHelperTracer.TraceException(exception);
                throw;
            }
            MenuStripHelperTracer.TraceLeave();
        }

        /// <summary>
        /// Adds node's allowed children to barSubItem and recurses into children that have their
        /// own children. A child with id "-" adds no item. It only marks that the next added item
        /// starts a new group.
        /// </summary>
        private static void AddNode(XmlNode node, BarSubItem barSubItem, object receiver, List<string> menuItemIdsToIgnore)
        {
            MenuStripHelperTracer.TraceEnter($"{nameof(AddNode)}({nameof(node)}, {nameof(barSubItem)}, {nameof(receiver)}, {nameof(menuItemIdsToIgnore)})", ("traceLevel", $"{EH.TraceLevel.Detailed:d}"));
            try
            {
                var addSeparator = false;

                foreach (XmlNode childNode in node.ChildNodes)
                {
                    // Comment nodes have no attributes, so they must be skipped before any
                    // attribute is read.
                    if (childNode.NodeType == XmlNodeType.Comment) continue;

                    var idAttribute = childNode.Attributes["id"];
                    var titleAttribute = childNode.Attributes["title"];
                    var descriptionAttribute = childNode.Attributes["description"];
                    var rolesAttribute = childNode.Attributes["roles"];
                    var shortcutAttribute = childNode.Attributes["shortcut"];

                    // An ignored entry is skipped before the separator check, so a pending
                    // separator passes on to the next item that is added.
                    if (menuItemIdsToIgnore.Contains(idAttribute.Value)) continue;

                    if (idAttribute.Value == "-")
                    {
                        // Several separators in a row set the same flag and give one group break.
                        // A separator with no later visible item adds nothing.
                        if (UserInRole(rolesAttribute.Value)) addSeparator = true;
                    }
                    else
                    {
                        if (!UserInRole(rolesAttribute.Value)) continue;
                        BarItem item = null;
                        // Entries with children become sub-menus that can hold links, while leaf
                        // entries become buttons.
                        if (childNode.HasChildNodes)
                        {
                            item = new BarSubItem(barSubItem.Manager, titleAttribute.Value);
                        }
                        else
                        {
                            item = new BarButtonItem(barSubItem.Manager, titleAttribute.Value);
                        }

                        // The description and title attributes must be present on every
                        // non-separator entry, or the .Value access throws.
                        item.Hint = descriptionAttribute.Value;
                        item.Tag = idAttribute.Value;

                        if (shortcutAttribute != null)
                        {
                            try
                            {
                                // A shortcut that does not parse as Keys throws ArgumentException,
                                // which is caught below; the item is then kept without a shortcut.
                                Keys shortCut = MiscUtils.ParseAsEnum<Keys>(shortcutAttribute.Value);
                                item.ItemShortcut = new BarShortcut(shortCut);
                            }
                            catch (ArgumentException)
                            {
                                // ignored
                            }
                        }

                        barSubItem.AddItem(item);
                        if (addSeparator)
                        {
                            addSeparator = false;
                            // The item must be added first so that it has a link in the parent;
                            // its first link then gets the group break that stands for the
                            // separator.
                            item.Links[0].BeginGroup = true;
                        }
                        // The item's events are bound to receiver methods named "MenuItemOn" +
                        // event name + "_" + the item's id.
                        FindEventsByName(item, receiver, true, "MenuItemOn", idAttribute.Value);
                        if (childNode.HasChildNodes) AddNode(childNode, (BarSubItem)item, receiver, menuItemIdsToIgnore);
                    }
                }
            }
            catch (Exception exception)
            {
                MenuStripHelperTracer.TraceException(exception);
                throw;
            }
            MenuStripHelperTracer.TraceLeave();
        }
        #endregion
    }
}
