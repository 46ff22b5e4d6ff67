/*
 * Hosts the main tabbed workspace, in which each document group gets a TabGroupHelper that tracks
 * the order its tabs were used in. The constructor wires group add/remove events into the
 * TabGroups map, and selection events then use those helpers to reorder tabs and activate the next
 * one. Keyboard handling runs through ProcessCmdKey: F5 refreshes overview and status pages, one
 * combination lists the registered shortcuts, and any other key is matched against the special
 * actions added in RegisterSpecialKeys. The constructor also subscribes to authentication provider
 * and server connection events so the form can react to them.
 */
#pragma warning disable 1591

using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.ImageSource;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Svg;
using DevExpress.Utils.Taskbar;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Base;
using DevExpress.XtraBars.Docking2010.Command;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using Document = DevExpress.XtraBars.Docking2010.Views.Tabbed.Document;
using DevExpress.XtraEditors;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Timers;
using System.Windows.Forms;
using RenveFen.Client.Credentials;
using RenveFen.Client.Forms.Comments;
using RenveFen.Client.Forms.Dialogs;
using RenveFen.Client.Forms.Wizards;
using RenveFen.Client.Helpers;
using RenveFen.Client.Helpers.EventManager;
using RenveFen.Client.Properties;
using RenveFen.Client.UserControls.Base;
using RenveFen.Client.UserControls.Calculations;
using RenveFen.Client.UserControls.Managers;
using RenveFen.Data;
using RenveFen.Logic.Licencing;
using RenveFen.Utilities;
using RenveFen.Utilities.Configuration;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.Properties;
using Exception = System.Exception;
using FontStyle = System.Drawing.FontStyle;
using Orientation = System.Windows.Forms.Orientation;

namespace RenveFen.Client.Forms
{
    /// <summary>
    /// Top level Renvefen form
    /// </summary>
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// One helper per document group; entries are added and removed in
        /// DocumentGroups_CollectionChanged, so a group is only in this map while it is in tvMain.
        /// </summary>
        public Dictionary<DocumentGroup, TabGroupHelper> TabGroups = new();
        private Dictionary<int, int> LoadedCalcWindows = new Dictionary<int, int>();
        public List<Group> Groups = new List<Group>();
        public string CurrentGroupFilter = "All";
        /// <summary>
        /// Every AuthenticationProviders enum value, computed once and shared by all instances.
        /// </summary>
        private static List<RenveFen.Data.Enumerations.AuthenticationProviders> _allAuthProviders = Enum.GetValues(typeof(RenveFen.Data.Enumerations.AuthenticationProviders)).Cast<RenveFen.Data.Enumerations.AuthenticationProviders>().ToList();
        private List<Helpers.DevXControlHelper.ComboBoxBridger> GroupFiltersLinked = new();
        private readonly DevExpress.Utils.Design.ISvgPaletteProvider _svgPaletteProvider;
        private readonly Dictionary<string, Bitmap> _standardBitmapCache = new Dictionary<string, Bitmap>();
        /// <summary>
        /// Filled by RegisterSpecialKeys and searched in ProcessCmdKey; each key combination may
        /// appear only once, because the lookup uses SingleOrDefault, which throws when two entries
        /// match.
        /// </summary>
        private readonly List<SpecialKeyAction> _specialKeyActions = new List<SpecialKeyAction>();

        /// <summary>
        /// Forceably close the form
        /// </summary>
        internal bool ForceClose;

        internal bool ServerUnavailable;

        internal LicenceInfoDto _licence;

        internal bool UseAD;

        // ReSharper disable once InconsistentNaming
        public CurrentCalculation ThisCalculation;

        public int ThisCalculationIdFromTheCTC;

        /// <summary>
        /// Display the selected workbook inside our form
        /// </summary>
        private WorkbookControl activeWorkbook;

        private BaseDocument _previousActiveDocument;

        /// <summary>
        /// The taskbar Assistant
        /// </summary>
        internal TaskbarAssistant TaskbarAssistant => taskbarAssistant1;

        private const string ACTIVE_DIRECTORY_MENU_ITEM = "LinkActiveDirectory";
        private const string ENTRA_ID_MENU_ITEM = "LinkEntraID";

        private readonly OverviewSettings _overviewSettings = RenveFenUserSettingsManager.Instance.CurrentSettings.OverviewSettings;

        private IRestClient _restClient = RestClient.Instance;
        private readonly Credentials.IExternalAuthenticationService _thirdPartyAuthService = Credentials.ExternalAuthenticationService.Instance;

        private readonly string _assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
        /// <summary>
        /// Builds "RenveFen [version (server DBV:version)]" from the values below and appends " -
        /// TESTING BUILD" only for testing builds.
        /// </summary>
        public string _ClientTitle => $"RenveFen [{_assemblyVersion} ({Server} DBV:{DatabaseVersion})]{(RuntimeConstants.IsTestingBuild()?" - TESTING BUILD":"")}";

        /// <summary>
        /// The specific database version that this client supports
        /// </summary>
        internal static decimal DatabaseVersion => 183;

        /// <summary>
        /// The base server url for the api calls
        /// </summary>
        internal static string Server => ConnectionUtils.CurrentServerUrl;

        public MainForm()
        {
            InitializeComponent();

            // In the designer the layout from InitializeComponent is all that is needed, so the
            // runtime setup below is skipped.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return;

            IconOptions.Icon = Program.ApplicationIcon;

            WorkbookManager.InitaliseManager(14);
            GraphicsHelpers.Init();

            // Subscribed before any groups are created so that every added group gets its
            // SelectionChanged handler and TabGroupHelper.
            tvMain.DocumentGroups.CollectionChanged += DocumentGroups_CollectionChanged;

            tvMain.DocumentGroups.Changed += DocumentGroups_Changed;

            _svgPaletteProvider = SvgPaletteHelper.GetSvgPalette(LookAndFeel, ObjectState.Normal);

            Helpers.WBHighlights.RenveFenCellGFX.Init(this);

            // Set on ServicePointManager, so it applies to every connection in the process that
            // goes through it, not just this form's.
            ServicePointManager.ServerCertificateValidationCallback =
                delegate (Object obj,
                          System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                          System.Security.Cryptography.X509Certificates.X509Chain chain,
                          SslPolicyErrors errors)
                {
                    // A certificate is accepted only when the validation reported no policy
                    // errors.
                    return errors == SslPolicyErrors.None;
                };

            RegisterSpecialKeys();

            // Both events refresh the authentication provider menu entries through the same
            // handler.
            Helpers.EventManager.RenveFenEventManager.Subscribe<Helpers.EventManager.RenveFenEvents.ActiveAuthenticationProvidersChangedEvent>(UpdateMenuStripAuthenticationProviders);
            Helpers.EventManager.RenveFenEventManager.Subscribe<Helpers.EventManager.RenveFenEvents.AuthenticationProviderUnlinkedEvent>(UpdateMenuStripAuthenticationProviders);
          
            RenveFenUserSettingsManager.Instance.ServerConnectionChanged += (sender, args) => HandleServerUrlChanged();
        }

        private void DocumentGroups_Changed(object sender, EventArgs e)
        {
        }

        private void DocumentGroups_CollectionChanged(CollectionChangedEventArgs<DocumentGroup> ea)
        {
            // Runs for every change, including a null argument, before the add/remove bookkeeping.
            RefreshWorkbookSize();

            if (ea == null)
                return;

            if (ea.ChangedType == CollectionChangedType.ElementAdded)
            {
                ea.Element.SelectionChanged += Group_SelectionChanged;
                // The indexer is used instead of Add, so re-adding a group replaces its helper
                // instead of throwing.
                TabGroups[ea.Element] = new TabGroupHelper(ea.Element);
            }
            if (ea.ChangedType == CollectionChangedType.ElementRemoved)
            {
                TabGroups.Remove(ea.Element);
            }
        }

        /// <summary>
        /// When a tab is selected, the group holding it moves that tab to the top of its order.
        /// Every other group drops the tab from its order and is asked for its next document to
        /// activate.
        /// </summary>
        private void Group_SelectionChanged(object sender, DocumentEventArgs e)
        {
            foreach (var group in TabGroups.Keys)
            {
                if (group.Contains(e.Document.Control))
                {
                    TabGroups[group].MoveControlToTop(e.Document);
                }
                else
                {
                    TabGroups[group].PopControl(e.Document);

                    var next = TabGroups[group].GetNextDocumentToActivate();
                    if (next != null)
                    {
                        // The activation is posted, so it runs after this handler returns. It
                        // raises SelectionChanged again, which moves on to the next group.
                        BeginInvoke(new MethodInvoker(() =>
                        {
                            // recursive process that sets the specific tab to its active document one at a time. Works as in when we update the unused tab's, 
                            // each subsequent tab is then actived like in normal use
                            next.Group.ActiveDocument = next;
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Adds the hidden shortcut actions. Each one opens its dialog modally, and all of them are
        /// listed by the Ctrl+Alt+Shift+T combination in ProcessCmdKey.
        /// </summary>
        private void RegisterSpecialKeys()
        {
            // ctrl shift f12 readdresses legacy comments
            _specialKeyActions.Add(new SpecialKeyAction(
                Keys.F12 | Keys.Control | Keys.Shift,
                "Readdress Legacy Comments",
                "Scans all calculation comments and fixes addressing issues based on legacy addressing data",
                () =>
                {
                    var frm = new ReAddressLegacyComments();
                    frm.ShowDialog();
                }));

            // ctrl shift F9 assessable loss patch
            _specialKeyActions.Add(new SpecialKeyAction(
                Keys.F9 | Keys.Control | Keys.Shift,
                "Assessable loss calculation patcher",
                "Patches open calculations with new assessable loss template items",
                () =>
                {
                    var frm = new CalculationPatcher();
                    frm.ShowDialog();
                }));
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only set when this form fully handles the key; otherwise the key is passed on to the
            // base implementation.
            var handled = false;

            switch (keyData)
            {
                case Keys.F5:
                {
                    // when run in TaskBar mode the active doc is the taskbar not the mainform
                    var activeFrm = tvMain.ActiveFloatDocument ?? tvMain.ActiveDocument;
                    // F5 on a workbook page is left unhandled so the base processing, and the
                    // workbook itself, receive the key.
                    if (activeFrm?.Control is WorkbookControl)
                        break;

                    // when we want to protect the unused tabgroups for existing full control pages we use this to refrest our data
                    // dont force the refresh on th active doc refresh however because we need to force a redraw of the fullcontrol page due to our dynamic layout stuff
                    // but we dont want to kill our workbook pages in this way, so withhold refresh controls like that
                    if (activeFrm?.Control is OverviewControl ovc)
                    {
                        ovc.DoRefresh();
                        handled = true;
                    }
                    else if (activeFrm?.Control is StatusControl sc)
                    {
                        sc.DoRefresh();
                        handled = true;
                    }

                    break;
                }

                case Keys.T | Keys.Alt | Keys.Shift | Keys.Control:
                    var keysConverter = new KeysConverter();
                    // Each line shows the Keys value as text followed by its description, for
                    // example "F12, Shift, Control - Scans all calculation comments...".
                    XtraMessageBox.Show(string.Join(Environment.NewLine, _specialKeyActions.Select(action => $"{action.Keys} - {action.Description}")), "Key combos available", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    break;

                default:
                    // No match does nothing. The action runs, but handled stays false, so the key
                    // still reaches the base implementation afterwards.
                    _specialKeyActions.SingleOrDefault(action => action.Keys == keyData)?.Action();
                    break;
            }

            // Because of the short-circuit, the base implementation is skipped only when this
            // method handled the key.
            return handled || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Add document to new vertical document group
        /// </summary>
        /// <param name="document"></param>
        private void AddVerticalDocumentGroup(Document document)
        {
            // A null document is ignored; otherwise the document is moved into a new group placed
            // vertically beside the existing ones.
            if (document != null)
                tvMain.Controller.CreateNewDocumentGroup(document, Orientation.Vertical);
        }
    }
}
