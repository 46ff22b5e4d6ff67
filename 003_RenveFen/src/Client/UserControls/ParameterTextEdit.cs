/*
 * Hosts a rich-text editor for text that holds delimited parameter tokens, and adds syntax
 * highlighting, validation, a context menu for choosing the delimiter and inserting parameters,
 * and tooltips that show each token's resolved value. When the control's handle is created, the
 * inner RichEditControl is set up as a plain-text editor and given a highlight service; each time
 * that service reports its parsed tokens, they are stored in _parsedTokens, which validation,
 * IsValid and the tooltips then read. The value moves in and out as a ParameterisedInputValue that
 * pairs the raw text with the delimiter's display value. A value assigned before the inner editor
 * exists is kept in _rawValue and copied into the editor during setup. Every method and property
 * except the static constructor wraps its body in a tracing block that logs entry, exit, result
 * and any exception, then rethrows.
 */
#region

using DevExpress.Office.Utils;
using DevExpress.Portable;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Services;
using DevExpress.XtraRichEdit.Utils;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Forms.Integration;
using RenveFen.Client.Helpers.Integration;
using RenveFen.Client.Helpers.Integration.Parameters;
using RenveFen.Tracer.Serilog.Adapters;
using static MoreLinq.Extensions.ForEachExtension;
using DocumentPosition = DevExpress.XtraRichEdit.API.Native.DocumentPosition;

#endregion

namespace RenveFen.Client.UserControls
{
    /// <summary>
    /// Editor control that the Windows Forms toolbox can offer; its real editing surface is the
    /// inner RichEditControl reached through InnerEditor.
    /// </summary>
    [ToolboxItem(true)]
    public class ParameterTextEdit : RichTextEdit
    {
        /// <summary>
        /// Shared by all instances; each tracing block passes it a member name and a trace level,
        /// and it decides whether that call is logged.
        /// </summary>
        private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter __logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ParameterTextEdit));
        /// <summary>
        /// Starts at the first registered delimiter, so at least one delimiter must be registered
        /// before an instance is built, because First throws on an empty sequence. It is replaced
        /// by CurrentValue's setter and by the delimiter menu, and its DisplayValue goes out with
        /// every CurrentValue.
        /// </summary>
        private ParameterDelimiter _selectedDelimiter = IntegrationSystemParameterRegistry.Instance.RegisteredParameterDelimiters.First();
        /// <summary>
        /// Starts as an empty list so that validation, IsValid and tooltips find no tokens, rather
        /// than null, until the highlight service first reports a parse.
        /// </summary>
        private IEnumerable<XtraRichEditParameterSyntaxHighlightService.ParsedToken> _parsedTokens = new List<XtraRichEditParameterSyntaxHighlightService.ParsedToken>();
        /// <summary>
        /// Defaults to multi-line layout; ConfigureInternalEditor later copies Properties.MultiLine
        /// over it through the Multiline setter.
        /// </summary>
        private bool _multiLine = true;

        /// <summary>
        /// Single registry instance that supplies the delimiter list, the parameters offered for
        /// insertion and parameter resolution for tooltips.
        /// </summary>
        private readonly IntegrationSystemParameterRegistry _integrationSystemParameterRegistry = IntegrationSystemParameterRegistry.Instance;

        /// <summary>
        /// Holds the text while no inner editor exists; CurrentValue's setter writes it, setup
        /// copies it into the editor, and GetCurrentTextValue falls back to it when InnerEditor is
        /// null.
        /// </summary>
        private string _rawValue = string.Empty;

        /// <summary>
        /// Runs once per application domain, before the first instance is created or any static
        /// member is used, so the editor's repository item is registered before any instance needs
        /// it.
        /// </summary>
        static ParameterTextEdit()
        {
            RepositoryItemParameterTextEdit.RegisterParameterTextEdit();
        }

        /// <summary>
        /// Hides the base Properties with the derived repository item type; the "as" cast yields
        /// null if the base settings object is of another type. ConfigureInternalEditor reads
        /// MultiLine and AllowEmptyValue from it.
        /// </summary>
        [Category("Properties")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemParameterTextEdit Properties {
            get {
                {
                    // Each tracing block tags its member with a trace level: 3 for properties, 2
                    // for most methods and 1 for IsJsonValid. ShouldTrace receives that level
                    // along with the member name.
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    // The start timestamp is read only when tracing is on for this member;
                    // otherwise default (zero) is what reaches TraceLeave.
                    var __startingTimestamp = __logger.ShouldTrace("get_Properties()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    RepositoryItemParameterTextEdit __result;
                    try {
                        __logger.TraceEnter("get_Properties()", __methodArguments);
                        __result = base.Properties as RepositoryItemParameterTextEdit;
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        // On failure, the exception is logged as the pseudo-argument "$exception",
                        // and only if tracing applies to it.
                        if (__logger.ShouldTrace("get_Properties()", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("get_Properties()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        // A bare throw rethrows the same exception with its original stack trace,
                        // so tracing never swallows or changes an error.
                        throw;
                    }
                    // The result goes into a one-element array so that TraceLeave can log it as
                    // the return value when tracing applies.
                    var __o2 = new object[] { __result };
                    if (__logger.ShouldTrace("get_Properties()", __methodArguments, null, __o2)) {
                        __logger.TraceLeave("get_Properties()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                    }
                    return __result;
                }
            }
        }

        /// <summary>
        /// Returns a fixed name that identifies this editor type, whatever the control or its
        /// settings hold.
        /// </summary>
        public override string EditorTypeName {
            get {
                {
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    var __startingTimestamp = __logger.ShouldTrace("get_EditorTypeName()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    string __result;
                    try {
                        __logger.TraceEnter("get_EditorTypeName()", __methodArguments);
                        __result = "ParameterTextEdit";
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        if (__logger.ShouldTrace("get_EditorTypeName()", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("get_EditorTypeName()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        throw;
                    }
                    var __o2 = new object[] { __result };
                    if (__logger.ShouldTrace("get_EditorTypeName()", __methodArguments, null, __o2)) {
                        __logger.TraceLeave("get_EditorTypeName()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                    }
                    return __result;
                }
            }
        }

        /// <summary>
        /// The inner RichEditControl, found by casting InnerControl; it is null while there is no
        /// inner control or when it is another type. CurrentValue's setter, GetCurrentTextValue and
        /// UpdateLayout test for null before use.
        /// </summary>
        private RichEditControl InnerEditor {
            get {
                {
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    var __startingTimestamp = __logger.ShouldTrace("get_InnerEditor()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    RichEditControl __result;
                    try {
                        __logger.TraceEnter("get_InnerEditor()", __methodArguments);
                        __result = InnerControl as RichEditControl;
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        if (__logger.ShouldTrace("get_InnerEditor()", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("get_InnerEditor()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        throw;
                    }
                    var __o2 = new object[] { __result };
                    if (__logger.ShouldTrace("get_InnerEditor()", __methodArguments, null, __o2)) {
                        __logger.TraceLeave("get_InnerEditor()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                    }
                    return __result;
                }
            }
        }

        /// <summary>
        /// Setup runs after the base handler, and it runs every time a handle is created.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("OnHandleCreated(EventArgs)", __methodArguments, new[] { "e" }, new object[] { e }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                try {
                    __logger.TraceEnter("OnHandleCreated(EventArgs)", __methodArguments, new[] { "e" }, new object[] { e });
                    // The base handler runs first, so the configuration below applies on top of
                    // whatever state the base handling leaves.
                    base.OnHandleCreated(e);

                    // From here on InnerEditor is dereferenced without a null check, so this step
                    // expects an inner RichEditControl to be present by now.
                    ConfigureInternalEditor();
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("OnHandleCreated(EventArgs)", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("OnHandleCreated(EventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                if (__logger.ShouldTrace("OnHandleCreated(EventArgs)", __methodArguments)) {
                    __logger.TraceLeave("OnHandleCreated(EventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// Turns the inner rich editor into a plain-text parameter editor: loads the stored text,
        /// installs the highlight service, disables document features, sets up line numbering and
        /// fonts, and applies the multi-line and empty-value settings from Properties.
        /// </summary>
        private void ConfigureInternalEditor()
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("ConfigureInternalEditor()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                try {
                    __logger.TraceEnter("ConfigureInternalEditor()", __methodArguments);
                    // BeginUpdate at the start and EndUpdate at the end bracket all the changes
                    // below, so the control applies them as one batch.
                    InnerEditor.BeginUpdate();

                    // Copies in any text that CurrentValue's setter stored before the inner editor
                    // existed; a value set earlier would otherwise never appear.
                    InnerEditor.Text = _rawValue;

                    // Only a standalone editor gets the default border; an editor hosted in place,
                    // as in a grid cell, keeps the border its host gives it.
                    if (InplaceType == InplaceType.Standalone)
                        InnerEditor.BorderStyle = BorderStyles.Default;

                    // Lets the control swap the inner editor's default text context menu for the
                    // delimiter and parameter menus.
                    InnerEditor.PopupMenuShowing += InnerEditorOnPopupMenuShowing;

                    // The highlight service parses the inner document and is given the delimiter
                    // that is current now; UpdateParametersFromText later hands it any newly
                    // chosen delimiter.
                    var highlightService =
                        new XtraRichEditParameterSyntaxHighlightService(
                            InnerEditor.Document,
                            _selectedDelimiter);

                    // This subscription is the only route by which _parsedTokens is filled, and
                    // validation and tooltips rely on it.
                    highlightService.ParsedTokensChanged += HighlightService_ParsedTokensChanged;

                    InnerEditor.ActiveView.AllowDisplayLineNumbers = true;

                    // Replaces the editor's ISyntaxHighlightService with this instance;
                    // UpdateParametersFromText later finds it again through GetService and a type
                    // check.
                    InnerEditor.ReplaceService<ISyntaxHighlightService>(
                        highlightService);

                    InnerEditor.ActiveViewType = RichEditViewType.Simple;
                    InnerEditor.Options.VerticalScrollbar.Visibility = RichEditScrollbarVisibility.Auto;
                    InnerEditor.Options.AutoCorrect.DetectUrls = false;
                    InnerEditor.Options.AutoCorrect.ReplaceTextAsYouType = false;

                    // Remove unnecessary UI options
                    InnerEditor.Options.Behavior.CreateNew = DocumentCapability.Disabled;
                    InnerEditor.Options.Behavior.EastAsianTextAlignment = DocumentCapability.Disabled;
                    InnerEditor.Options.Behavior.Encrypt = DocumentCapability.Disabled;
                    InnerEditor.Options.Behavior.Open = DocumentCapability.Disabled;
                    InnerEditor.Options.Behavior.Printing = DocumentCapability.Disabled;
                    InnerEditor.Options.Behavior.Save = DocumentCapability.Disabled;
                    InnerEditor.Options.Behavior.SaveAs = DocumentCapability.Disabled;
                    InnerEditor.Options.Behavior.Touch = DocumentCapability.Disabled;
                    InnerEditor.Options.Behavior.Zooming = DocumentCapability.Disabled;
                    InnerEditor.Options.ClipboardFormats.Rtf = RichEditClipboardMode.Disabled; // Remove rich text formatting
                    InnerEditor.Options.CopyPaste.InsertOptions =
                        InsertOptions.MatchDestinationFormatting | InsertOptions.KeepTextOnly; // Paste as plain text

                    // Disable unnecessary document features
                    InnerEditor.Options.DocumentCapabilities.Bookmarks = DocumentCapability.Disabled;
                    // Character formatting is the one capability in this group left enabled;
                    // paragraph formatting, styles, tables and objects are all turned off.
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
                    // With paragraph formatting, styles, tabs and numbering disabled, each
                    // paragraph is simply a line of text with no formatting of its own.
                    InnerEditor.Options.DocumentCapabilities.ParagraphFormatting = DocumentCapability.Disabled;
                    InnerEditor.Options.DocumentCapabilities.ParagraphFrames = DocumentCapability.Disabled;
                    InnerEditor.Options.DocumentCapabilities.ParagraphStyle = DocumentCapability.Disabled;
                    InnerEditor.Options.DocumentCapabilities.ParagraphTabs = DocumentCapability.Disabled;
                    InnerEditor.Options.DocumentCapabilities.Sections = DocumentCapability.Disabled;
                    InnerEditor.Options.DocumentCapabilities.Tables = DocumentCapability.Disabled;
                    InnerEditor.Options.DocumentCapabilities.TableStyle = DocumentCapability.Disabled;
                    // With the tab symbol capability disabled, the editor does not support tab
                    // characters in this text.
                    InnerEditor.Options.DocumentCapabilities.TabSymbol = DocumentCapability.Disabled;
                    InnerEditor.Options.DocumentCapabilities.TrackChanges = DocumentCapability.Disabled;

                    // Remove UI elements for a cleaner look
                    InnerEditor.Options.HorizontalRuler.ShowLeftIndent = false;
                    InnerEditor.Options.HorizontalRuler.ShowRightIndent = false;
                    InnerEditor.Options.HorizontalRuler.ShowTabs = false;
                    InnerEditor.Options.HorizontalRuler.Visibility = RichEditRulerVisibility.Hidden;
                    InnerEditor.Options.HorizontalScrollbar.Visibility = RichEditScrollbarVisibility.Hidden;
                    InnerEditor.Options.VerticalRuler.Visibility = RichEditRulerVisibility.Hidden;

                    // UpdateLayout, called near the end of this setup, resets line-number display
                    // and padding from _multiLine, so these two lines are not the final values.
                    InnerEditor.Views.SimpleView.AllowDisplayLineNumbers = true;
                    // A left padding of 60 reserves the margin where line numbers are drawn;
                    // UpdateLayout later uses 60 for multi-line and 4 for single-line.
                    InnerEditor.Views.SimpleView.Padding = new PortablePadding(60, 4, 4, 0);
                    
                    // Validate Expression Syntax
                    InnerEditor.Validating += InnerEditorOnValidating;

                    // Configure Line Numbers

                    var section = InnerEditor.Document.Sections[0];

                    section.LineNumbering.Start = 1;
                    section.LineNumbering.CountBy = 1;
                    section.LineNumbering.Distance = 75;
                    section.LineNumbering.RestartType = LineNumberingRestart.Continuous;

                    // Sets the default font used for text in the document.
                    InnerEditor.Document.DefaultCharacterProperties.FontName = "Tahoma";
                    InnerEditor.Document.DefaultCharacterProperties.FontSize = 8.25f;

                    // Styles the built-in "Line Number" character style, which the editor uses to
                    // draw line numbers: bold dark-grey Courier, apart from the body text font.
                    InnerEditor.Document.CharacterStyles["Line Number"].FontName = "Courier";
                    InnerEditor.Document.CharacterStyles["Line Number"].FontSize = 10;
                    InnerEditor.Document.CharacterStyles["Line Number"].ForeColor = Color.DarkGray;
                    InnerEditor.Document.CharacterStyles["Line Number"].Bold = true;
                    
                    // The Multiline setter reruns layout only when the value changes, and the
                    // UpdateLayout call below covers the case where it does not.
                    Multiline = Properties.MultiLine;
                    // The scrollbar is forced to Visible again here after the Auto setting above.
                    InnerEditor.Options.VerticalScrollbar.Visibility = RichEditScrollbarVisibility.Visible;

                    // AllowEmptyValue is copied from Properties here only, during setup; the
                    // validating handler reads this copy.
                    AllowEmptyValue = Properties.AllowEmptyValue;                    
                    UpdateLayout();

                    InnerEditor.EndUpdate();
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("ConfigureInternalEditor()", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("ConfigureInternalEditor()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                if (__logger.ShouldTrace("ConfigureInternalEditor()", __methodArguments)) {
                    __logger.TraceLeave("ConfigureInternalEditor()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// Cancels validation and sets ErrorText when the parsed tokens hold errors or when empty
        /// text is not allowed. Example: two tokens with the errors "X" and "Y" give ErrorText
        /// "X\nY".
        /// </summary>
        private void InnerEditorOnValidating(object sender, CancelEventArgs e)
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("InnerEditorOnValidating(Object, CancelEventArgs)", __methodArguments, new[] { "sender", "e" }, new object[] { sender, e }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                try {
                    __logger.TraceEnter("InnerEditorOnValidating(Object, CancelEventArgs)", __methodArguments, new[] { "sender", "e" }, new object[] { sender, e });
                    // Relies on the most recent parse the highlight service reported, so the
                    // result reflects the text as of that parse.
                    if (_parsedTokens.Any(x => x.HasErrors)) {
                        ErrorText = string.Join("\n", _parsedTokens.SelectMany(x => x.Errors));
                        e.Cancel = true;
                    }

                    // This check runs second, so when both checks fail, "Input cannot be empty."
                    // replaces the token error text. Only null or zero-length text counts as
                    // empty; whitespace does not.
                    if (string.IsNullOrEmpty(GetCurrentTextValue()) && AllowEmptyValue == false) {
                        ErrorText = "Input cannot be empty.";
                        e.Cancel = true;
                    }

                    // ErrorText is cleared only when no check cancelled; a cancel that another
                    // handler already set on e also keeps the current ErrorText.
                    if (!e.Cancel) {
                        ErrorText = null;
                    }
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("InnerEditorOnValidating(Object, CancelEventArgs)", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("InnerEditorOnValidating(Object, CancelEventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                if (__logger.ShouldTrace("InnerEditorOnValidating(Object, CancelEventArgs)", __methodArguments)) {
                    __logger.TraceLeave("InnerEditorOnValidating(Object, CancelEventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// Decides whether empty text passes validation; it is hidden from the designer and from
        /// IntelliSense and stored in _allowEmptyValue.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool AllowEmptyValue {
            get {
                {
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    var __startingTimestamp = __logger.ShouldTrace("get_AllowEmptyValue()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    bool __result;
                    try {
                        __logger.TraceEnter("get_AllowEmptyValue()", __methodArguments);
                        __result = _allowEmptyValue;
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        if (__logger.ShouldTrace("get_AllowEmptyValue()", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("get_AllowEmptyValue()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        throw;
                    }
                    var __o2 = new object[] { __result };
                    if (__logger.ShouldTrace("get_AllowEmptyValue()", __methodArguments, null, __o2)) {
                        __logger.TraceLeave("get_AllowEmptyValue()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                    }
                    return __result;
                }
            }
            set {
                {
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    var __startingTimestamp = __logger.ShouldTrace("set_AllowEmptyValue(Boolean)", __methodArguments, new[] { "value" }, new object[] { value }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    try {
                        __logger.TraceEnter("set_AllowEmptyValue(Boolean)", __methodArguments, new[] { "value" }, new object[] { value });
                        // A plain store with no side effects; the next validation picks up the new
                        // value.
                        _allowEmptyValue = value;
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        if (__logger.ShouldTrace("set_AllowEmptyValue(Boolean)", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("set_AllowEmptyValue(Boolean)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        throw;
                    }
                    if (__logger.ShouldTrace("set_AllowEmptyValue(Boolean)", __methodArguments)) {
                        __logger.TraceLeave("set_AllowEmptyValue(Boolean)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to false, so empty text fails validation unless setup copies true from
        /// Properties or code sets it.
        /// </summary>
        private bool _allowEmptyValue;

        /// <summary>
        /// Switches between multi-line and single-line layout; only the line-number display and
        /// padding change, through UpdateLayout.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Multiline {
            get {
                {
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    var __startingTimestamp = __logger.ShouldTrace("get_Multiline()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    bool __result;
                    try {
                        __logger.TraceEnter("get_Multiline()", __methodArguments);
                        __result = _multiLine;
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        if (__logger.ShouldTrace("get_Multiline()", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("get_Multiline()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        throw;
                    }
                    var __o2 = new object[] { __result };
                    if (__logger.ShouldTrace("get_Multiline()", __methodArguments, null, __o2)) {
                        __logger.TraceLeave("get_Multiline()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                    }
                    return __result;
                }
            }
            set {
                {
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    var __startingTimestamp = __logger.ShouldTrace("set_Multiline(Boolean)", __methodArguments, new[] { "value" }, new object[] { value }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    try {
                        __logger.TraceEnter("set_Multiline(Boolean)", __methodArguments, new[] { "value" }, new object[] { value });
                        // Setting the value it already holds does nothing. A real change raises
                        // OnPropertiesChanged and then recomputes line numbers and padding.
                        if (_multiLine != value) {
                            _multiLine = value;
                            OnPropertiesChanged();
                            UpdateLayout();
                        }
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        if (__logger.ShouldTrace("set_Multiline(Boolean)", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("set_Multiline(Boolean)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        throw;
                    }
                    if (__logger.ShouldTrace("set_Multiline(Boolean)", __methodArguments)) {
                        __logger.TraceLeave("set_Multiline(Boolean)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                    }
                }
            }
        }

        /// <summary>
        /// Event sink for the highlight service; it stores the token list from each parse.
        /// </summary>
        private void HighlightService_ParsedTokensChanged(object sender, XtraRichEditParameterSyntaxHighlightService.ParsedTokensChangedEventArgs e)
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("HighlightService_ParsedTokensChanged(Object, ParsedTokensChangedEventArgs)", __methodArguments, new[] { "sender", "e" }, new object[] { sender, e }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                try {
                    __logger.TraceEnter("HighlightService_ParsedTokensChanged(Object, ParsedTokensChangedEventArgs)", __methodArguments, new[] { "sender", "e" }, new object[] { sender, e });
                    // Replaces the whole reference, so readers always see the token list of the
                    // most recent parse and never a merge.
                    _parsedTokens = e.ParsedTokens;
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("HighlightService_ParsedTokensChanged(Object, ParsedTokensChangedEventArgs)", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("HighlightService_ParsedTokensChanged(Object, ParsedTokensChangedEventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                if (__logger.ShouldTrace("HighlightService_ParsedTokensChanged(Object, ParsedTokensChangedEventArgs)", __methodArguments)) {
                    __logger.TraceLeave("HighlightService_ParsedTokensChanged(Object, ParsedTokensChangedEventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// Rebuilds the context menu only for the text area; menus of other types keep their
        /// default items.
        /// </summary>
        private void InnerEditorOnPopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("InnerEditorOnPopupMenuShowing(Object, PopupMenuShowingEventArgs)", __methodArguments, new[] { "sender", "e" }, new object[] { sender, e }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                try {
                    __logger.TraceEnter("InnerEditorOnPopupMenuShowing(Object, PopupMenuShowingEventArgs)", __methodArguments, new[] { "sender", "e" }, new object[] { sender, e });
                    // MenuType is a flag set, so a bitwise test matches any menu type that
                    // includes Text, even when other flags are set too.
                    if ((e.MenuType & RichEditMenuType.Text) != 0) {
                        // The default text menu items are removed, so this menu offers only the
                        // delimiter submenu and the insert submenu.
                        e.Menu.Items.Clear();
                        BuildPopupMenu(e.Menu);
                    }
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("InnerEditorOnPopupMenuShowing(Object, PopupMenuShowingEventArgs)", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("InnerEditorOnPopupMenuShowing(Object, PopupMenuShowingEventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                if (__logger.ShouldTrace("InnerEditorOnPopupMenuShowing(Object, PopupMenuShowingEventArgs)", __methodArguments)) {
                    __logger.TraceLeave("InnerEditorOnPopupMenuShowing(Object, PopupMenuShowingEventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// Adds two submenus to the given menu: check items for the registered delimiters, with the
        /// current one checked, and the parameters that can be inserted, grouped by category.
        /// </summary>
        private void BuildPopupMenu(
            DevExpress.Utils.Menu.DXSubMenuItem targetMenu)
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("BuildPopupMenu(DXSubMenuItem)", __methodArguments, new[] { "targetMenu" }, new object[] { targetMenu }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                try {
                    __logger.TraceEnter("BuildPopupMenu(DXSubMenuItem)", __methodArguments, new[] { "targetMenu" }, new object[] { targetMenu });
                    targetMenu.Items.BeginUpdate();

                    // Raised while the menu is built so that ParameterDelimiter_CheckedChanged
                    // ignores the CheckedChanged events fired by the Checked assignments below.
                    _updatingMenu = true;

                    var parameterDelimitersPopupMenu = new DevExpress.Utils.Menu.DXSubMenuItem("Parameter Identifiers...");

                    // One check item per registered delimiter, each holding its delimiter in Tag
                    // so that the change handler can read it back.
                    foreach (var rpd in _integrationSystemParameterRegistry.RegisteredParameterDelimiters) {
                        var dxMenuCheckItem = new DevExpress.Utils.Menu.DXMenuCheckItem(rpd.DisplayValue) {
                            Tag = rpd
                        };
                        // The handler is attached before Checked is set, so setting Checked can
                        // raise it; the _updatingMenu guard makes that call do nothing.
                        dxMenuCheckItem.CheckedChanged += ParameterDelimiter_CheckedChanged;
                        // Uses == to match against the current delimiter, so the delimiter now in
                        // use appears checked.
                        dxMenuCheckItem.Checked = _selectedDelimiter == rpd;
                        parameterDelimitersPopupMenu.Items.Add(dxMenuCheckItem);
                    }

                    targetMenu.Items.Add(parameterDelimitersPopupMenu);

                    var parametersMenu = new DevExpress.Utils.Menu.DXSubMenuItem("Insert Parameter...");

                    // The parameter list is rebuilt each time the menu opens, so it follows the
                    // form's data objects at that moment.
                    BuildParameterList(parametersMenu);

                    targetMenu.Items.Add(parametersMenu);

                    targetMenu.Items.EndUpdate();

                    // Cleared once both submenus are built; from here on, checking an item by hand
                    // reaches the change handler.
                    _updatingMenu = false;
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("BuildPopupMenu(DXSubMenuItem)", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("BuildPopupMenu(DXSubMenuItem)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                if (__logger.ShouldTrace("BuildPopupMenu(DXSubMenuItem)", __methodArguments)) {
                    __logger.TraceLeave("BuildPopupMenu(DXSubMenuItem)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// Fills the given submenu with one submenu per category holding the parameters available
        /// for the form's data objects, or with a single placeholder item when none are available.
        /// </summary>
        private void BuildParameterList(DevExpress.Utils.Menu.DXSubMenuItem targetMenu)
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("BuildParameterList(DXSubMenuItem)", __methodArguments, new[] { "targetMenu" }, new object[] { targetMenu }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                try {
                    __logger.TraceEnter("BuildParameterList(DXSubMenuItem)", __methodArguments, new[] { "targetMenu" }, new object[] { targetMenu });
                    targetMenu.Items.BeginUpdate();

                    // Starts from an empty submenu, so calling this again on the same menu does
                    // not add duplicate entries.
                    targetMenu.Items.Clear();

                    // The data objects can be null when the control is not on a form that
                    // implements IIntegrationDataObjectProvider; that null is passed to the
                    // registry as it is.
                    var availableParameters = _integrationSystemParameterRegistry.GetAvailableParameterInfos(GetDataObjects());

                    // With no parameters, the grouping below yields no groups, so the placeholder
                    // is the submenu's only entry.
                    if (availableParameters.Any() == false) {
                        targetMenu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("No parameters available"));
                    }

                    // LINQ GroupBy returns groups in the order their categories first appear and
                    // keeps the original item order inside each group, so menu order follows the
                    // registry's order.
                    var groups = availableParameters.GroupBy(x => x.Category);

                    foreach (var grouping in groups) {
                        var itemsSubMenu = new DevExpress.Utils.Menu.DXSubMenuItem(grouping.Key);

                        foreach (var pdi in grouping) {
                            // Each item carries its ParameterDisplayInfo in Tag;
                            // InsertParameter_Click reads it back from there to build the inserted
                            // text.
                            itemsSubMenu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(pdi.Name, InsertParameter_Click) {
                                Tag = pdi
                            });
                        }

                        targetMenu.Items.Add(itemsSubMenu);
                    }

                    targetMenu.Items.EndUpdate();
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("BuildParameterList(DXSubMenuItem)", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("BuildParameterList(DXSubMenuItem)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                if (__logger.ShouldTrace("BuildParameterList(DXSubMenuItem)", __methodArguments)) {
                    __logger.TraceLeave("BuildParameterList(DXSubMenuItem)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// Returns the data objects of the form that hosts the control, or null when there is no
        /// form or the form does not implement IIntegrationDataObjectProvider.
        /// </summary>
        private object[] GetDataObjects()
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("GetDataObjects()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                object[] __result;
                try {
                    __logger.TraceEnter("GetDataObjects()", __methodArguments);
                    __result = (FindForm() as IIntegrationDataObjectProvider)?.DataObjects;
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("GetDataObjects()", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("GetDataObjects()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                var __o2 = new object[] { __result };
                if (__logger.ShouldTrace("GetDataObjects()", __methodArguments, null, __o2)) {
                    __logger.TraceLeave("GetDataObjects()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                }
                return __result;
            }
        }

        /// <summary>
        /// Makes the clicked delimiter the current one, unchecks the other delimiter items and has
        /// the highlighter reparse with it. It runs for a check or an uncheck alike and takes the
        /// item's delimiter either way.
        /// </summary>
        private void ParameterDelimiter_CheckedChanged(object sender, EventArgs e)
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("ParameterDelimiter_CheckedChanged(Object, EventArgs)", __methodArguments, new[] { "sender", "e" }, new object[] { sender, e }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                try {
                    __logger.TraceEnter("ParameterDelimiter_CheckedChanged(Object, EventArgs)", __methodArguments, new[] { "sender", "e" }, new object[] { sender, e });
                    // The guard ignores the events fired while the menu is being built and those
                    // fired by unchecking the sibling items below.
                    if (!_updatingMenu) {
                        _updatingMenu = true;

                        var dxMenuCheckItem = sender as DevExpress.Utils.Menu.DXMenuCheckItem;
                        
                        // The delimiter comes from the item's Tag, which BuildPopupMenu set to the
                        // registered ParameterDelimiter.
                        _selectedDelimiter = dxMenuCheckItem.Tag as ParameterDelimiter;

                        // Siblings are matched by Caption, which comes from DisplayValue; every
                        // item whose caption differs from the clicked one is unchecked, so one
                        // check mark remains. Each uncheck raises this handler again, which the
                        // guard turns away.
                        dxMenuCheckItem.Collection.Cast<DevExpress.Utils.Menu.DXMenuCheckItem>().Where(x => x.Caption != dxMenuCheckItem.Caption).ForEach(x => x.Checked = false);

                        // The highlight service must be told about the new delimiter, or it goes
                        // on parsing with the old one.
                        UpdateParametersFromText();

                        _updatingMenu = false;
                    }
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("ParameterDelimiter_CheckedChanged(Object, EventArgs)", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("ParameterDelimiter_CheckedChanged(Object, EventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                if (__logger.ShouldTrace("ParameterDelimiter_CheckedChanged(Object, EventArgs)", __methodArguments)) {
                    __logger.TraceLeave("ParameterDelimiter_CheckedChanged(Object, EventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// Reentrancy guard shared by BuildPopupMenu and ParameterDelimiter_CheckedChanged; it is
        /// true only while either one is changing Checked states itself.
        /// </summary>
        private bool _updatingMenu = false;

        /// <summary>
        /// Inserts the clicked parameter at the caret, wrapped in the current delimiter's start and
        /// end text. Example: StartText "[", EndText "]" and TextToInsert "Name" insert "[Name]".
        /// </summary>
        private void InsertParameter_Click(object sender, EventArgs e)
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("InsertParameter_Click(Object, EventArgs)", __methodArguments, new[] { "sender", "e" }, new object[] { sender, e }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                try {
                    __logger.TraceEnter("InsertParameter_Click(Object, EventArgs)", __methodArguments, new[] { "sender", "e" }, new object[] { sender, e });
                    DevExpress.Utils.Menu.DXMenuItem dxMenuItem = sender as DevExpress.Utils.Menu.DXMenuItem;

                    // The delimiter in use at the moment of the click is the one used, not the one
                    // in use when the menu was built, though the two match unless it changed
                    // meanwhile.
                    ParameterDelimiter userDelimiter = _selectedDelimiter;
                    DocumentPosition caretPosition = InnerEditor.Document.CaretPosition;
                    ParameterDisplayInfo parameterToken = dxMenuItem.Tag as ParameterDisplayInfo;

                    // BeginUpdateDocument returns the sub-document that holds the caret, and the
                    // matching EndUpdateDocument below closes that edit session.
                    SubDocument beginUpdateDocument = caretPosition.BeginUpdateDocument();
               
                    beginUpdateDocument.InsertText(caretPosition,
                        $"{userDelimiter.StartText}{parameterToken.TextToInsert}{userDelimiter.EndText}");

                    caretPosition.EndUpdateDocument(beginUpdateDocument);
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("InsertParameter_Click(Object, EventArgs)", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("InsertParameter_Click(Object, EventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                if (__logger.ShouldTrace("InsertParameter_Click(Object, EventArgs)", __methodArguments)) {
                    __logger.TraceLeave("InsertParameter_Click(Object, EventArgs)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// Hands the current delimiter to the installed highlight service and has it run again at
        /// once, so highlighting follows the delimiter now in use.
        /// </summary>
        private void UpdateParametersFromText()
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("UpdateParametersFromText()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                try {
                    __logger.TraceEnter("UpdateParametersFromText()", __methodArguments);
                    if (_selectedDelimiter != null) {
                        // The pattern match does nothing unless the installed service is the one
                        // ConfigureInternalEditor put in, for example before setup or after
                        // another service replaced it.
                        if (InnerEditor.GetService<ISyntaxHighlightService>() is XtraRichEditParameterSyntaxHighlightService highlightService) {
                            highlightService.ParameterDelimiter = _selectedDelimiter;
                            highlightService.ForceExecute();
                        }
                    }
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("UpdateParametersFromText()", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("UpdateParametersFromText()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                if (__logger.ShouldTrace("UpdateParametersFromText()", __methodArguments)) {
                    __logger.TraceLeave("UpdateParametersFromText()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// The getter never returns stored state: each read builds a new ParameterisedInputValue
        /// from the current text and delimiter, so the result is never null.
        /// </summary>
        public override object EditValue {
            get {
                {
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    var __startingTimestamp = __logger.ShouldTrace("get_EditValue()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    object __result;
                    try {
                        __logger.TraceEnter("get_EditValue()", __methodArguments);
                        __result = CurrentValue;
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        if (__logger.ShouldTrace("get_EditValue()", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("get_EditValue()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        throw;
                    }
                    var __o2 = new object[] { __result };
                    if (__logger.ShouldTrace("get_EditValue()", __methodArguments, null, __o2)) {
                        __logger.TraceLeave("get_EditValue()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                    }
                    return __result;
                }
            }
            set {
                {
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    var __startingTimestamp = __logger.ShouldTrace("set_EditValue(Object)", __methodArguments, new[] { "value" }, new object[] { value }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    try {
                        __logger.TraceEnter("set_EditValue(Object)", __methodArguments, new[] { "value" }, new object[] { value });
                        // A ParameterisedInputValue is taken, and null or DBNull (a bound record
                        // with no value) clears the content. Strings and other types fall through
                        // without touching it.
                        var assignValue = value as ParameterisedInputValue;

                        if (assignValue != null || value == null || value is DBNull) {
                            CurrentValue = assignValue;
                        }

                        // This reads this class's own getter, so the base receives a fresh
                        // ParameterisedInputValue rebuilt from the editor's text and delimiter,
                        // not the object that was passed in.
                        base.EditValue = EditValue;
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        if (__logger.ShouldTrace("set_EditValue(Object)", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("set_EditValue(Object)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        throw;
                    }
                    if (__logger.ShouldTrace("set_EditValue(Object)", __methodArguments)) {
                        __logger.TraceLeave("set_EditValue(Object)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                    }
                }
            }
        }

        /// <summary>
        /// The editor's value as raw text plus the display value of the delimiter in use; setting
        /// it replaces both and reloads the editor if it exists.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ParameterisedInputValue CurrentValue {
            get {
                {
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    var __startingTimestamp = __logger.ShouldTrace("get_CurrentValue()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    ParameterisedInputValue __result;
                    try {
                        __logger.TraceEnter("get_CurrentValue()", __methodArguments);
                        // Text comes from the editor when it exists, otherwise from _rawValue; the
                        // delimiter is sent by its DisplayValue, and the setter looks it up again
                        // by that value.
                        __result = new ParameterisedInputValue(GetCurrentTextValue(), _selectedDelimiter.DisplayValue);
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        if (__logger.ShouldTrace("get_CurrentValue()", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("get_CurrentValue()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        throw;
                    }
                    var __o2 = new object[] { __result };
                    if (__logger.ShouldTrace("get_CurrentValue()", __methodArguments, null, __o2)) {
                        __logger.TraceLeave("get_CurrentValue()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                    }
                    return __result;
                }
            }
            set {
                {
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    var __startingTimestamp = __logger.ShouldTrace("set_CurrentValue(ParameterisedInputValue)", __methodArguments, new[] { "value" }, new object[] { value }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    try {
                        __logger.TraceEnter("set_CurrentValue(ParameterisedInputValue)", __methodArguments, new[] { "value" }, new object[] { value });
                        // A null value means empty text and the default delimiter, the first one
                        // registered.
                        if (value == null) {
                            _rawValue = string.Empty;
                            _selectedDelimiter = _integrationSystemParameterRegistry.RegisteredParameterDelimiters.First();
                        } else {
                            _rawValue = value.RawValue;
                            // The delimiter is found by DisplayValue and falls back to the first
                            // registered one when nothing matches. SingleOrDefault throws if two
                            // registered delimiters share that display value.
                            _selectedDelimiter = _integrationSystemParameterRegistry.RegisteredParameterDelimiters.SingleOrDefault(x => x.DisplayValue == value.ParameterDelimiterUsed) ?? _integrationSystemParameterRegistry.RegisteredParameterDelimiters.First();
                        }

                        // Before the inner editor exists only the fields change;
                        // ConfigureInternalEditor later copies _rawValue into the editor.
                        if (InnerEditor != null) {
                            InnerEditor.Text = _rawValue;

                            // New text with a possibly different delimiter needs a fresh parse so
                            // that highlighting and the tokens match.
                            UpdateParametersFromText();
                        }
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        if (__logger.ShouldTrace("set_CurrentValue(ParameterisedInputValue)", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("set_CurrentValue(ParameterisedInputValue)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        throw;
                    }
                    if (__logger.ShouldTrace("set_CurrentValue(ParameterisedInputValue)", __methodArguments)) {
                        __logger.TraceLeave("set_CurrentValue(ParameterisedInputValue)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                    }
                }
            }
        }

        /// <summary>
        /// Returns the inner editor's text, or _rawValue when there is no inner editor or its Text
        /// is null.
        /// </summary>
        private string GetCurrentTextValue()
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("GetCurrentTextValue()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                string __result;
                try {
                    __logger.TraceEnter("GetCurrentTextValue()", __methodArguments);

                    string currentTextValue = InnerEditor?.Text ?? _rawValue;
                    __result = currentTextValue;
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("GetCurrentTextValue()", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("GetCurrentTextValue()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                var __o2 = new object[] { __result };
                if (__logger.ShouldTrace("GetCurrentTextValue()", __methodArguments, null, __o2)) {
                    __logger.TraceLeave("GetCurrentTextValue()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                }
                return __result;
            }
        }

        /// <summary>
        /// Builds a tooltip for the parsed token under the mouse. A token with errors shows those
        /// errors as a warning; otherwise the token is resolved against the form's data objects and
        /// its value is shown. No token, or no position under the point, yields null.
        /// </summary>
        protected override ToolTipControlInfo GetToolTipInfo(Point point)
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("GetToolTipInfo(Point)", __methodArguments, new[] { "point" }, new object[] { point }) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                ToolTipControlInfo __result = null;
                try {
                    __logger.TraceEnter("GetToolTipInfo(Point)", __methodArguments, new[] { "point" }, new object[] { point });
                    // Hit-testing works in document units, so the pixel point is converted using
                    // the inner editor's own horizontal and vertical DPI.
                    PointF pointDocumentCoordinates = Units.PixelsToDocuments(point, InnerEditor.DpiX, InnerEditor.DpiY);

                    // Null when the point maps to no document position; then no token is looked up
                    // and the result stays null.
                    DocumentPosition positionFromPoint = InnerEditor.GetPositionFromPoint(pointDocumentCoordinates);

                    if (positionFromPoint != null) {
                        // Picks the earliest-starting token whose span contains the position, with
                        // both ends inclusive. Example: tokens at 10 with length 5 and at 15 with
                        // length 3 both contain position 15, and sorting by StartPosition picks
                        // the first one.
                        XtraRichEditParameterSyntaxHighlightService.ParsedToken parsedToken =
                            _parsedTokens
                                .OrderBy(x => x.StartPosition)
                                .FirstOrDefault(
                                    x =>
                                        x.StartPosition <= positionFromPoint.ToInt() &&
                                        x.StartPosition + x.Length >= positionFromPoint.ToInt());

                        if (parsedToken != null) {
                            // Errors from the parse are joined one per line and shown with a
                            // warning icon, and resolution is not attempted.
                            if (parsedToken.HasErrors) {
                                __result = new ToolTipControlInfo(parsedToken, string.Join("\n", parsedToken.Errors),
                                    parsedToken.RawText, ToolTipIconType.Warning);
                            } else {
                                try {
                                    // Only the token's raw text is resolved, with the current
                                    // delimiter and the data objects of the form that hosts the
                                    // control.
                                    string parameterValue =
                                        _integrationSystemParameterRegistry.ResolveParameters(
                                            parsedToken.RawText,
                                            _selectedDelimiter,
                                            false,
                                            this.GetDataObjects());


                                    // Null, empty or whitespace-only results are shown as a
                                    // visible marker, so the tooltip does not show a blank value.
                                    if (string.IsNullOrWhiteSpace(parameterValue)) {
                                        parameterValue = "!!EMPTY!!";
                                    }


                                    __result = new ToolTipControlInfo(parsedToken,
                                        $"Current value: {parameterValue}",
                                        parsedToken.RawText, ToolTipIconType.Information);
                                } catch (Exception ex) {
                                    string errorText = ex.Message;

                                    __result = new ToolTipControlInfo(parsedToken, $"Error retrieving current value: {errorText}",
                                        parsedToken.RawText, ToolTipIconType.Warning);
                                }
                            }
                        }
                    }
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("GetToolTipInfo(Point)", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("GetToolTipInfo(Point)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                var __o2 = new object[] { __result };
                if (__logger.ShouldTrace("GetToolTipInfo(Point)", __methodArguments, null, __o2)) {
                    __logger.TraceLeave("GetToolTipInfo(Point)", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                }
                return __result;
            }
        }

        /// <summary>
        /// Applies the multi-line setting to the inner editor: line numbers and a 60-unit left
        /// margin for multi-line, no line numbers and 4-unit padding for single-line. It does
        /// nothing when there is no inner editor.
        /// </summary>
        private void UpdateLayout()
        {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "2") };
                var __startingTimestamp = __logger.ShouldTrace("UpdateLayout()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                try {
                    __logger.TraceEnter("UpdateLayout()", __methodArguments);
                    if (InnerEditor != null) {
                        // The vertical scrollbar is always set to Visible here, in either mode.
                        InnerEditor.Options.VerticalScrollbar.Visibility = RichEditScrollbarVisibility.Visible;
                        InnerEditor.Views.SimpleView.AllowDisplayLineNumbers = _multiLine;

                        InnerEditor.Views.SimpleView.Padding = _multiLine
                            ? new PortablePadding(60, 4, 4, 4)
                            : new PortablePadding(4, 0, 4, 0);
                    }
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("UpdateLayout()", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("UpdateLayout()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                if (__logger.ShouldTrace("UpdateLayout()", __methodArguments)) {
                    __logger.TraceLeave("UpdateLayout()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp());
                }
            }
        }

        /// <summary>
        /// True when the latest parse reported no token errors, or when there are no tokens at all.
        /// Unlike the validating handler, it does not check for empty text.
        /// </summary>
        [Browsable(false)]
        public bool IsValid {
            get {
                {
                    var __methodArguments = new[] { Tuple.Create("traceLevel", "3") };
                    var __startingTimestamp = __logger.ShouldTrace("get_IsValid()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                    bool __result;
                    try {
                        __logger.TraceEnter("get_IsValid()", __methodArguments);
                        // The null branch only matters if a parse supplied a null token list; the
                        // field itself starts as an empty list.
                        if (_parsedTokens != null) {
                            __result = _parsedTokens.Any(x => x.HasErrors) == false;
                        } else {
                            __result = true;
                        }
                    } catch (Exception __exception) {
                        var __o = new object[] { __exception };
                        if (__logger.ShouldTrace("get_IsValid()", __methodArguments, new[] { "$exception" }, __o)) {
                            __logger.TraceLeave("get_IsValid()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                        }
                        throw;
                    }

                    var __o2 = new object[] { __result };
                    if (__logger.ShouldTrace("get_IsValid()", __methodArguments, null, __o2)) {
                        __logger.TraceLeave("get_IsValid()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                    }
                    return __result;
                }
            }
        }

        /// <summary>
        /// Reports whether the current raw text, delimiters and tokens included, parses as JSON
        /// with Json.NET. Example: {"a":1} gives true, while the literal null, empty text or
        /// malformed input gives false.
        /// </summary>
        [Browsable(false)]
        public bool IsJsonValid() {
            {
                var __methodArguments = new[] { Tuple.Create("traceLevel", "1") };
                var __startingTimestamp = __logger.ShouldTrace("IsJsonValid()", __methodArguments) ? System.Diagnostics.Stopwatch.GetTimestamp() : default;
                bool __result;
                try {
                    __logger.TraceEnter("IsJsonValid()", __methodArguments);
                 
                    // The result starts as true and is lowered only by the null check or the catch
                    // below.
                    __result = true;

                    try {
                        // Attempt to parse the JSON
                        var parsedJson = JsonConvert.DeserializeObject<dynamic>(GetCurrentTextValue());

                        // Json.NET returns null for empty or whitespace-only input and for the
                        // literal null, so these count as invalid rather than as a parsed value.
                        if (parsedJson == null) {
                            __result = false;
                        }
                    } catch {
                        __result = false;
                    }
                } catch (Exception __exception) {
                    var __o = new object[] { __exception };
                    if (__logger.ShouldTrace("IsJsonValid()", __methodArguments, new[] { "$exception" }, __o)) {
                        __logger.TraceLeave("IsJsonValid()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), new[] { "$exception" }, __o);
                    }
                    throw;
                }
                var __o2 = new object[] { __result };
                if (__logger.ShouldTrace("IsJsonValid()", __methodArguments, null, __o2)) {
                    __logger.TraceLeave("IsJsonValid()", __methodArguments, __startingTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), null, __o2);
                }
                return __result;
            }
        }
        
        [Browsable(false)]
        public string JsonErrorMessage = "";
    }
}
