/*
 * Provides a DevExpress rich-text editor for text that contains parameter placeholders wrapped in
 * a selectable delimiter. The inner RichEditControl is set up once a handle exists: it becomes a
 * plain-text editor with line numbers, and it gets a syntax highlight service that parses tokens
 * and reports them back through an event. Those tokens then drive validation, IsValid and the
 * hover tooltips. Text and delimiter move in and out as a ParameterisedInputValue through
 * EditValue and CurrentValue, and are held in _rawValue until the inner editor exists. The context
 * menu lets the user switch delimiter, which re-runs the highlighter, or insert a parameter that
 * the registry offers for the hosting form's data objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Services;
using Newtonsoft.Json;
using RenveFen.Forms.Integration;
using RenveFen.Helpers.Integration;
using RenveFen.Helpers.Integration.Parameters;

namespace RenveFen.UserControls {
    [ToolboxItem(true)]
    public class ParameterTextEdit : DevExpress.XtraEditors.RichTextEdit {
        /// <summary>
        /// Defaults to the first registered delimiter, so First() throws InvalidOperationException
        /// if the registry has none.
        /// </summary>
        private ParameterDelimiter _selectedDelimiter = IntegrationSystemParameterRegistry.Instance.RegisteredParameterDelimiters.First();
        /// <summary>
        /// Starts as an empty list so that validation, IsValid and tooltip lookups work before the
        /// highlighter has reported any tokens.
        /// </summary>
        private IEnumerable<XtraRichEditParameterSyntaxHighlightService.ParsedToken> _parsedTokens = new List<XtraRichEditParameterSyntaxHighlightService.ParsedToken>();
        private readonly IntegrationSystemParameterRegistry _integrationSystemParameterRegistry = IntegrationSystemParameterRegistry.Instance;
        /// <summary>
        /// Holds the text while the inner editor does not exist yet; ConfigureInternalEditor copies
        /// it in, and GetCurrentTextValue falls back to it.
        /// </summary>
        private string _rawValue = string.Empty;

        /// <summary>
        /// Registers the editor's repository item once for the type, before any instance is
        /// created.
        /// </summary>
        static ParameterTextEdit() {
            RepositoryItemParameterTextEdit.RegisterParameterTextEdit();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("Properties")]
        public new RepositoryItemParameterTextEdit Properties => base.Properties as RepositoryItemParameterTextEdit;

        public override string EditorTypeName => "ParameterTextEdit";

        /// <summary>
        /// This is null until the inner control exists, which is why CurrentValue, UpdateLayout and
        /// GetCurrentTextValue check it or use ?. on it.
        /// </summary>
        private RichEditControl InnerEditor => InnerControl as RichEditControl;

        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            // Setup waits until base handle creation has finished, so InnerControl is in place
            // when it runs.
            ConfigureInternalEditor();
        }

        private void ConfigureInternalEditor() {
            // Configure plugin control options
            InnerEditor.BeginUpdate();
            // Applies any value assigned through CurrentValue before the inner editor existed.
            InnerEditor.Text = _rawValue;
            if (InplaceType == InplaceType.Standalone) {
                InnerEditor.BorderStyle = BorderStyles.Default;
            }
            InnerEditor.PopupMenuShowing += InnerEditorOnPopupMenuShowing;
            // The service is built with the delimiter that is current at this moment; later
            // delimiter changes reach it only through UpdateParametersFromText.
            var highlightService = new XtraRichEditParameterSyntaxHighlightService(InnerEditor.Document, _selectedDelimiter);
            // Each re-parse replaces _parsedTokens through this handler, which keeps validation
            // and tooltips in step with the text.
            highlightService.ParsedTokensChanged += HighlightService_ParsedTokensChanged;
            InnerEditor.ActiveView.AllowDisplayLineNumbers = true;
            // Registering the service under ISyntaxHighlightService is what lets
            // UpdateParametersFromText find it again with GetService.
            InnerEditor.ReplaceService<ISyntaxHighlightService>(highlightService);
            InnerEditor.ActiveViewType = RichEditViewType.Simple;
            InnerEditor.Options.VerticalScrollbar.Visibility = RichEditScrollbarVisibility.Auto;
            InnerEditor.Options.AutoCorrect.DetectUrls = false;
            InnerEditor.Options.AutoCorrect.ReplaceTextAsYouType = false;
            // These switches turn off file, print, zoom and structural document features; the only
            // document capability left Enabled is character formatting.
            InnerEditor.Options.Behavior.CreateNew = DocumentCapability.Disabled;
            InnerEditor.Options.Behavior.EastAsianTextAlignment = DocumentCapability.Disabled;
            InnerEditor.Options.Behavior.Encrypt = DocumentCapability.Disabled;
            InnerEditor.Options.Behavior.Open = DocumentCapability.Disabled;
            InnerEditor.Options.Behavior.Printing = DocumentCapability.Disabled;
            InnerEditor.Options.Behavior.Save = DocumentCapability.Disabled;
            InnerEditor.Options.Behavior.SaveAs = DocumentCapability.Disabled;
            InnerEditor.Options.Behavior.Touch = DocumentCapability.Disabled;
            InnerEditor.Options.Behavior.Zooming = DocumentCapability.Disabled;
            // With RTF clipboard disabled and destination styles used on paste, pasted content
            // does not bring in outside formatting.
            InnerEditor.Options.ClipboardFormats.Rtf = RichEditClipboardMode.Disabled;
            InnerEditor.Options.CopyPaste.InsertOptions = InsertOptions.UseDestinationStyles;
            InnerEditor.Options.DocumentCapabilities.Bookmarks = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.CharacterFormatting = DocumentCapability.Enabled;
            InnerEditor.Options.DocumentCapabilities.CharacterStyle = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.Comments = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.EndNotes = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.Fields = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.FloatingObjects = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.FootNotes = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.HeadersFooters = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.Hyperlinks = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.InlinePictures = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.InlineShapes = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.Numbering.Bulleted = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.Numbering.MultiLevel = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.Numbering.Simple = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.ParagraphBorders = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.ParagraphFormatting = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.ParagraphFrames = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.ParagraphStyle = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.ParagraphTabs = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.Sections = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.Tables = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.TableStyle = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.TabSymbol = DocumentCapability.Disabled;
            InnerEditor.Options.DocumentCapabilities.TrackChanges = DocumentCapability.Disabled;
            InnerEditor.Options.HorizontalRuler.ShowLeftIndent = false;
            InnerEditor.Options.HorizontalRuler.ShowRightIndent = false;
            InnerEditor.Options.HorizontalRuler.ShowTabs = false;
            InnerEditor.Options.HorizontalRuler.Visibility = RichEditRulerVisibility.Hidden;
            InnerEditor.Options.HorizontalScrollbar.Visibility = RichEditScrollbarVisibility.Hidden;
            InnerEditor.Options.VerticalRuler.Visibility = RichEditRulerVisibility.Hidden;
            InnerEditor.Views.SimpleView.AllowDisplayLineNumbers = true;
            // A left padding of 60 leaves room for the line-number gutter; UpdateLayout below
            // overwrites this padding based on _multiLine.
            InnerEditor.Views.SimpleView.Padding = new DevExpress.Portable.PortablePadding(60, 4, 4, 0);

            // Configure required validation
            InnerEditor.Validating += InnerEditorOnValidating;

            // Configure line number settings
            InnerEditor.Document.Sections[0].LineNumbering.Start = 1;
            // Every line is numbered, starting at 1, and numbering never restarts.
            InnerEditor.Document.Sections[0].LineNumbering.CountBy = 1;
            InnerEditor.Document.Sections[0].LineNumbering.Distance = 75f;
            InnerEditor.Document.Sections[0].LineNumbering.RestartType = LineNumberingRestart.Continuous;

            InnerEditor.Document.DefaultCharacterProperties.FontName = "Tahoma";
            InnerEditor.Document.DefaultCharacterProperties.FontSize = 8.25f;
            // The built-in "Line Number" character style controls how the gutter numbers look.
            InnerEditor.Document.CharacterStyles["Line Number"].FontName = "Courier";
            InnerEditor.Document.CharacterStyles["Line Number"].FontSize = 10f;
            InnerEditor.Document.CharacterStyles["Line Number"].ForeColor = Color.DarkGray;
            InnerEditor.Document.CharacterStyles["Line Number"].Bold = true;

            // Configure multiline option
            Multiline = Properties.MultiLine;
            // Overrides the Auto visibility set earlier, so the vertical scrollbar is always
            // shown.
            InnerEditor.Options.VerticalScrollbar.Visibility = RichEditScrollbarVisibility.Visible;
            AllowEmptyValue = Properties.AllowEmptyValue;

            // Adjust layout based on values
            UpdateLayout();
            // Pairs with BeginUpdate at the top so the inner editor redraws once after all options
            // are set.
            InnerEditor.EndUpdate();
        }

        /// <summary>
        /// Both checks can cancel validation; the empty-text check runs second, so its message
        /// replaces any token errors in ErrorText, and ErrorText is cleared only when neither check
        /// cancelled.
        /// </summary>
        private void InnerEditorOnValidating(object sender, CancelEventArgs e) {
            if (_parsedTokens.Any(x => x.HasErrors)) {
                // Flattens the errors of every token into one message, one error per line.
                ErrorText = string.Join("\n", _parsedTokens.SelectMany(x => x.Errors));
                e.Cancel = true;
            }

            if (string.IsNullOrEmpty(GetCurrentTextValue()) && (!AllowEmptyValue)) {
                ErrorText = "Input cannot be empty.";
                e.Cancel = true;
            }

            if (!e.Cancel) {
                ErrorText = null;
            }
        }

        /// <summary>
        /// A plain backing field; unlike Multiline, changing it does not touch the layout and takes
        /// effect at the next validation.
        /// </summary>
        private bool _allowEmptyValue;

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool AllowEmptyValue {
            get {
                return _allowEmptyValue;
            }
            set {
                _allowEmptyValue = value;
            }
        }

        private bool _multiLine = true;

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public bool Multiline {
            get {
                return _multiLine;
            }
            set {
                if (_multiLine != value) {
                    _multiLine = value;
                    OnPropertiesChanged();
                    UpdateLayout();
                }
            }
        }

        private void HighlightService_ParsedTokensChanged(object sender,
                                                          XtraRichEditParameterSyntaxHighlightService.ParsedTokensChangedEventArgs e) {
            // The list is replaced as a whole, never merged.
            _parsedTokens = e.ParsedTokens;
        }

        private void InnerEditorOnPopupMenuShowing(object sender, PopupMenuShowingEventArgs e) {
            // Only text menus are rebuilt; the default items are dropped and replaced by the
            // delimiter and parameter submenus.
            if (e.MenuType.HasFlag(RichEditMenuType.Text)) {
                e.Menu.Items.Clear();
                BuildPopupMenu(e.Menu);
            }
        }

        /// <summary>
        /// While this is true, ParameterDelimiter_CheckedChanged ignores events. This stops the
        /// Checked assignments made during menu building, and the sibling unchecking in the handler
        /// itself, from re-entering it.
        /// </summary>
        private bool _updatingMenu;

        private void BuildPopupMenu(DXSubMenuItem targetMenu) {
            targetMenu.Items.BeginUpdate();
            _updatingMenu = true;
            var delimMenu = new DXSubMenuItem("Parameter Identifiers...");
            foreach (var delim in _integrationSystemParameterRegistry.RegisteredParameterDelimiters) {
                var menuItem = new DXMenuCheckItem(delim.DisplayValue) {
                    Tag = delim
                };
                menuItem.CheckedChanged += ParameterDelimiter_CheckedChanged;
                // The handler is attached before Checked is set, so the _updatingMenu flag is what
                // keeps this assignment from being treated as a user choice.
                menuItem.Checked = _selectedDelimiter == delim;
                delimMenu.Items.Add(menuItem);
            }

            targetMenu.Items.Add(delimMenu);

            var parameterMenu = new DXSubMenuItem("Insert Parameter...");
            BuildParameterList(parameterMenu);
            targetMenu.Items.Add(parameterMenu);

            targetMenu.Items.EndUpdate();
            _updatingMenu = false;
        }

        private void BuildParameterList(DXSubMenuItem targetMenu) {
            targetMenu.Items.BeginUpdate();
            targetMenu.Items.Clear();

            // The data objects come from the hosting form and are null when the form does not
            // implement IIntegrationDataObjectProvider.
            var availableParameters = _integrationSystemParameterRegistry.GetAvailableParameterInfos(GetDataObjects());
            // When the list is empty a single placeholder item is added, and the grouping loop
            // below adds nothing.
            if (!availableParameters.Any()) {
                targetMenu.Items.Add(new DXMenuItem("No parameters available"));
            }

            // One submenu is built per category, and each item carries its ParameterDisplayInfo in
            // Tag for InsertParameter_Click.
            foreach (var paramGroup in availableParameters.GroupBy(x => x.Category)) {
                var catMenu = new DXSubMenuItem(paramGroup.Key);
                foreach (var parameter in paramGroup) {
                    catMenu.Items.Add(new DXMenuItem(parameter.Name, InsertParameter_Click) {Tag = parameter});
                }

                targetMenu.Items.Add(catMenu);
            }

            targetMenu.Items.EndUpdate();
        }

        private object[] GetDataObjects() {
            // Returns null when the control is not on a form or the form does not provide data
            // objects.
            return (FindForm() as IIntegrationDataObjectProvider)?.DataObjects;
        }

        private void ParameterDelimiter_CheckedChanged(object sender, EventArgs e) {
            if (!_updatingMenu) {
                _updatingMenu = true;
                var dxMenuCheckItem = sender as DXMenuCheckItem;
                // Selects the delimiter held in the clicked item's Tag.
                _selectedDelimiter = dxMenuCheckItem.Tag as ParameterDelimiter;
                // Siblings are found by caption; unchecking them raises CheckedChanged again, but
                // those calls return at once because _updatingMenu is set.
                dxMenuCheckItem.Collection.Cast<DXMenuCheckItem>().Where(x => x.Caption != dxMenuCheckItem.Caption).ForEach(x => x.Checked = false);
                // Re-runs the highlighter with the new delimiter, so tokens, errors and IsValid
                // follow the change.
                UpdateParametersFromText();
                _updatingMenu = false;
            }
        }

        private void InsertParameter_Click(object sender, EventArgs e) {
            var menuSender = sender as DXMenuItem;
            var delim = _selectedDelimiter;
            var curPosition = InnerEditor.Document.CaretPosition;
            var parameter = menuSender.Tag as ParameterDisplayInfo;
            var sd = curPosition.BeginUpdateDocument();
            // Wraps the parameter text in the current delimiter's start and end text at the caret;
            // for example, a start of "{", an end of "}" and a text of "X" insert "{X}".
            sd.InsertText(curPosition, delim.StartText + parameter.TextToInsert + delim.EndText);
            curPosition.EndUpdateDocument(sd);
        }

        private void UpdateParametersFromText() {
            // Does nothing when no delimiter is selected or the installed highlight service is not
            // the parameter one.
            if (_selectedDelimiter != null &&
                InnerEditor.GetService<ISyntaxHighlightService>() is XtraRichEditParameterSyntaxHighlightService
                    svc) {
                svc.ParameterDelimiter = _selectedDelimiter;
                svc.ForceExecute();
            }
        }

        public override object EditValue {
            get {
                // Each read builds a new ParameterisedInputValue from the live text and delimiter.
                return CurrentValue;
            }
            set {
                var value1 = value as ParameterisedInputValue;
                if (value1 != null || value == null || value is DBNull) {
                    CurrentValue = value1;
                }

                // EditValue here reads back CurrentValue, so the base value is always rebuilt from
                // the editor text and the selected delimiter, never the object passed in; null or
                // DBNull (a bound record with no value) clears the editor, and any other value that
                // is not a ParameterisedInputValue leaves the current state unchanged.
                base.EditValue = EditValue;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public ParameterisedInputValue CurrentValue {
            get {
                // The delimiter is stored by its DisplayValue, which is how the setter matches it
                // back to a registered delimiter.
                return new ParameterisedInputValue(GetCurrentTextValue(), _selectedDelimiter.DisplayValue);
            }
            set {
                if (value == null) {
                    _rawValue = string.Empty;
                    _selectedDelimiter = _integrationSystemParameterRegistry.RegisteredParameterDelimiters.First();
                }
                else {
                    _rawValue = value.RawValue;
                    // An unknown or missing delimiter name falls back to the first registered one;
                    // SingleOrDefault throws if two registered delimiters share the name.
                    _selectedDelimiter = _integrationSystemParameterRegistry.RegisteredParameterDelimiters
                                                                            .SingleOrDefault(x => x.DisplayValue == value.ParameterDelimiterUsed) ??
                                         _integrationSystemParameterRegistry.RegisteredParameterDelimiters.First();
                }

                // When the inner editor does not exist yet, the values stay in the fields and
                // ConfigureInternalEditor applies them later.
                if (InnerEditor != null) {
                    InnerEditor.Text = _rawValue;
                    UpdateParametersFromText();
                }
            }
        }

        private string GetCurrentTextValue() {
            // Prefers the live editor text and uses the buffered value only while no inner editor
            // exists.
            return InnerEditor?.Text ?? _rawValue;
        }

        protected override ToolTipControlInfo GetToolTipInfo(Point point) {
            // The mouse point comes in pixels and must be converted to document units with the
            // editor's DPI before it is hit-tested.
            var documentPoint = DevExpress.Office.Utils.Units.PixelsToDocuments(point, InnerEditor.DpiX, InnerEditor.DpiY);
            var position = InnerEditor.GetPositionFromPoint(documentPoint);
            if (position != null) {
                // The earliest-starting token with start <= pos <= start + length is picked, so
                // the position right after a token still counts; a token at 5 with length 4
                // matches positions 5 through 9.
                var token = _parsedTokens.OrderBy(x => x.StartPosition).FirstOrDefault(x => x.StartPosition <= position.ToInt() && !(x.StartPosition + x.Length < position.ToInt()));
                if (token != null) {
                    if (token.HasErrors) {
                        return new ToolTipControlInfo(token, string.Join("\n", token.Errors), token.RawText, ToolTipIconType.Error);
                    }

                    string currentValue;
                    try {
                        // Resolves only this token's raw text, using the current delimiter and the
                        // form's data objects.
                        currentValue = _integrationSystemParameterRegistry.ResolveParameters(token.RawText,
                                                                                             _selectedDelimiter,
                                                                                             false,
                                                                                             GetDataObjects());
                        if (string.IsNullOrWhiteSpace(currentValue)) {
                            // A visible marker replaces a blank result, so an empty tooltip line
                            // is never shown.
                            currentValue = "!!EMPTY!!";
                        }

                        return new ToolTipControlInfo(token,
                                                      $"Current value: {currentValue}",
                                                      token.RawText,
                                                      ToolTipIconType.Information);
                    }
                    catch (Exception ex) {
                        // Resolution failures become an error tooltip instead of escaping from the
                        // tooltip request.
                        currentValue = ex.Message;
                        return new ToolTipControlInfo(token,
                                                      $"Error retrieving current value: {currentValue}",
                                                      token.RawText,
                                                      ToolTipIconType.Error);
                    }
                }
            }

            // Returning null shows no tooltip when the point is off the text or not over a token.
            return null;
        }

        /// <summary>
        /// Multi-line mode shows line numbers with a 60-unit left gutter, while single-line mode
        /// hides them with a 4-unit padding. Before the inner editor exists this does nothing,
        /// which is why ConfigureInternalEditor calls it again.
        /// </summary>
        private void UpdateLayout() {
            if (InnerEditor != null) {
                InnerEditor.Options.VerticalScrollbar.Visibility = RichEditScrollbarVisibility.Visible;
                InnerEditor.Views.SimpleView.AllowDisplayLineNumbers = _multiLine;
                InnerEditor.Views.SimpleView.Padding = _multiLine
                                                           ? new DevExpress.Portable.PortablePadding(60, 4, 4, 4)
                                                           : new DevExpress.Portable.PortablePadding(4, 0, 4, 0);
            }
        }

        [Browsable(false)]
        public bool IsValid {
            get {
                // Only parser errors count here; a null token list counts as valid, and the
                // empty-text rule from validation is not checked.
                return _parsedTokens == null || !_parsedTokens.Any(x => x.HasErrors);
            }
        }

        [Browsable(false)]
        public string JsonErrorMessage = "";

        [Browsable(false)]
        public bool IsJsonValid() {
            var isValid = true;
            try {
                var result = JsonConvert.DeserializeObject(InnerEditor.Text);
                if (result == null) {
                    isValid = false;
                }
            }
            catch {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// All editor setup waits for handle creation.
        /// </summary>
        public ParameterTextEdit() {
        }
    }
}
