/*
 * Edits one reference-table item by binding its DTO to a DataLayoutControl, which builds one
 * editor per public property; attributes on each property pick the editor type, range, null
 * handling, required flag and enabled state. Validation handlers keep a per-control error flag and
 * a list of required editors, and Save is enabled only when every required editor has a value and
 * no flag is set. For NCV items, the unit the user types decides whether density and its unit
 * become required, and a popup of IPCC standard NCV rows lets the user back-calculate density.
 * Save sends the DTO through the client, keeps the returned copy as the new snapshot and closes
 * the host form, while Reset rebinds a copy of the snapshot after clearing every registry. The
 * registries are filled by FieldRetrieved during binding, and the validation rules look up editors
 * by their generated names, so binding must happen before any validation runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Data.Mask.Internal;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraDataLayout;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using RenveFen.Client.UserControls.Generic;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Logic.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Client.CarbonX;

public class ReferenceTableItemEditorControl : XtraUserControl, IEditorControl
{
    /// <summary>
    /// Static logger shared by all instances. Every member below wraps its body the same way:
    /// TraceEnter on entry, the exception logged in catch and rethrown unchanged, and the exit
    /// logged in finally.
    /// </summary>
    private static LoggerAdapter _logAdapter = LogManagerAdapter.GetLogger(typeof(ReferenceTableItemEditorControl));

    /// <summary>
    /// Set by TextEditUnit_Validating when the NCV unit's denominator parses as a volume unit. The
    /// density rules and the density search button read it, and Reset clears it until the unit is
    /// validated again.
    /// </summary>
    private bool _isNCVVolumeUnit;
    /// <summary>
    /// Initial Enabled state of Save, applied on Load after UpdateButtons has run; later validation
    /// recomputes Save from the form state.
    /// </summary>
    private readonly bool _allowInitialSave;
    /// <summary>
    /// Passed with the calculation label to the NCV lookup in the constructor, so the popup only
    /// lists rows for this date and label.
    /// </summary>
    private readonly DateTime _effectiveDate;
    private readonly CalculationLabel _calculationLabel;
    private readonly ReferenceTable _referenceTableType;
    /// <summary>
    /// Snapshot cloned from the item as passed in. Reset rebinds from it, UpdateButtons reads its
    /// Id, and date editors use its EffectiveDate as their maximum; SaveItemAsync replaces it after
    /// a save.
    /// </summary>
    private ReferenceTableDtoBase _dtoOriginal;
    /// <summary>
    /// The object the layout control binds to and edits; SaveItemAsync replaces it with the object
    /// the client returns.
    /// </summary>
    private ReferenceTableDtoBase _dtoNew;
    private readonly WebApiClient.CarbonXReferenceTableClient _referenceTableClient;
    /// <summary>
    /// IPCC standard tier NCV rows, loaded once in the constructor; they are the popup grid's rows
    /// and the list BackCalculateDensity searches by Id.
    /// </summary>
    private readonly List<ReferenceTableNCVDto> _ipccNcvs;
    private IContainer components;

    public ReferenceTableItemEditorControl(WebApiClient.CarbonXReferenceTableClient referenceTableClient, ReferenceTableDtoBase dto,
    ReferenceTable referenceTableType, DateTime effectiveDate, CalculationLabel calculationLabel, bool allowInitialSave)
    {
        _referenceTableClient = referenceTableClient;
        _dtoNew = dto;
        // The snapshot is taken here, before InitializeComponent and before binding, so it
        // reflects the item exactly as the caller supplied it.
        _dtoOriginal = CreateCopyOfSpecificType(dto, referenceTableType);

        _referenceTableType = referenceTableType;

        // Creates the popup grid used below and hooks FieldRetrieving and FieldRetrieved; the
        // editors themselves are only generated later, when Load calls BindTargetObject.
        InitializeComponent();

        _allowInitialSave = allowInitialSave;
        _effectiveDate = effectiveDate;
        _calculationLabel = calculationLabel;

        // Blocks the constructor until the client returns. Cast throws InvalidCastException if any
        // returned item is not a ReferenceTableNCVDto, and only rows of the IPCC standard tier are
        // kept.
        _ipccNcvs = _referenceTableClient
            .GetReferenceTableContentsAsync(ReferenceTable.NCV, _effectiveDate, _calculationLabel)
            .GetAwaiter()
            .GetResult()
            .Cast<ReferenceTableNCVDto>()
            .Where(x => x.Tier == NCVTier.IPCCStandard)
            .ToList();

        _currentFormControls.Clear();
        _formFieldErrors.Clear();

        // The rules must exist before any Validating event, because CheckForRequiredFieldChanges
        // walks this dictionary on every validation.
        LoadDynamicRequiredRules();

        gcDensityPopup.DataSource = _ipccNcvs;
    }

    #region Load Methods

    /// <summary>
    /// Registers rules only for NCV tables, so for every other table the dynamic checks do nothing.
    /// Each lambda looks up editors by their generated names when it is evaluated, not when it is
    /// added, so the names must already be in _currentFormControls by the time validation runs.
    /// </summary>
    void LoadDynamicRequiredRules()
    {
        try
        {
            _logAdapter.TraceEnter(traceLevel: 2);

            if (_referenceTableType == ReferenceTable.NCV)
            {
                // Density unit is required while it is empty and either a density value is present
                // or the NCV unit is volume based. Example: with unit GJ/kg and no density nothing
                // is required; entering a density of 0.85 makes the density unit required.
                _dynamicallyRequiredFieldsAndRules.Add("DensityUnitTextEdit",
                    new List<Tuple<Func<bool>, string>>
                    {
                        new(() => (_currentFormControls["DensityUnitTextEdit"] as BaseEdit).EditValue == null &&
                                  ((_currentFormControls["DensitySpinEdit"] as BaseEdit).EditValue != null || _isNCVVolumeUnit), "The Density Unit Field is required")
                    });

                // Density itself is required only for a volume-based NCV unit; a mass-based unit
                // needs no density.
                _dynamicallyRequiredFieldsAndRules.Add("DensitySpinEdit",
                    new List<Tuple<Func<bool>, string>>
                    {
                        new(() => _isNCVVolumeUnit && (_currentFormControls["DensitySpinEdit"] as BaseEdit).EditValue == null, "The Density Field is required")
                    });
            }
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Names of editors that must hold a value. FieldRetrieved fills it from RequiredAttribute, and
    /// CheckForRequiredFieldChanges adds and removes the dynamically required names.
    /// </summary>
    private readonly List<string> _requiredFields = new();
    /// <summary>
    /// Each generated editor keyed by its control Name. Dictionary.Add throws on a duplicate name,
    /// which is why Reset clears this before binding again.
    /// </summary>
    private readonly Dictionary<string, Control> _currentFormControls = new();
    /// <summary>
    /// Error flag per control name; HasError reports true when any flag is set.
    /// </summary>
    private readonly Dictionary<string, bool> _formFieldErrors = new();
    /// <summary>
    /// Keyed by control name, each entry a list of (condition, message) pairs; a true condition
    /// means the field is required right now and the message is shown on it.
    /// </summary>
    private readonly Dictionary<string, List<Tuple<Func<bool>, string>>> _dynamicallyRequiredFieldsAndRules = new();

    /// <summary>
    /// The clone is cast to the concrete DTO type for the table type. A clone of another type
    /// throws InvalidCastException, and any table type not listed throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private ReferenceTableDtoBase CreateCopyOfSpecificType(ReferenceTableDtoBase dto, ReferenceTable referenceTableType)
    {
        try
        {
            _logAdapter.TraceEnter(new { dto, referenceTableType }, traceLevel: 2);
            return referenceTableType switch
            {
                ReferenceTable.IPCC => (ReferenceTableIPCCCodeDto)dto.Clone(),
                ReferenceTable.B1 => (ReferenceTableB1Dto)dto.Clone(),
                ReferenceTable.NCV => (ReferenceTableNCVDto)dto.Clone(),
                ReferenceTable.EFCH4 => (ReferenceTableEFCH4Dto)dto.Clone(),
                ReferenceTable.EFCO2 => (ReferenceTableEFCO2Dto)dto.Clone(),
                ReferenceTable.EFN2O => (ReferenceTableEFN2ODto)dto.Clone(),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Order matters: binding creates the editors and clears IsDirty, then Delete is enabled from
    /// the snapshot, then Save takes the constructor flag.
    /// </summary>
    private void ReferenceTableItemEditorControl_Load(object sender, EventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            BindTargetObject();
            UpdateButtons();
            bbiSave.Enabled = _allowInitialSave;
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// _isBinding stays true while RetrieveFields pushes initial values, so the EditValueChanged
    /// handlers added in FieldRetrieved don't mark the item dirty. Setting IsDirty false afterwards
    /// also hides the Modified label and disables Reset.
    /// </summary>
    private void BindTargetObject()
    {
        try
        {
            _logAdapter.TraceEnter(traceLevel: 2);
            _isBinding = true;
            // Clear then Add leaves _dtoNew as the binding source's only item and Current, which
            // FieldRetrieving reads for its Id check.
            bindingSource1.Clear();
            bindingSource1.Add(_dtoNew);
            dataLayoutControl1.DataSource = bindingSource1;
            // Raises FieldRetrieving and then FieldRetrieved for each field the layout control
            // generates.
            dataLayoutControl1.RetrieveFields(new RetrieveFieldsParameters
            {
                DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged
            });
            _isBinding = false;
            IsDirty = false;
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Static, so it is shared by all editor instances for the life of the process. The key joins
    /// the DTO's full type name and the property name, so properties with the same name on
    /// different DTO types stay separate.
    /// </summary>
    private static readonly Dictionary<string, IList<Attribute>> _customAttributeCache = new();
    private void dataLayoutControl1_FieldRetrieving(object sender, FieldRetrievingEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            // Key form is "<full type name>+Density" for the Density property. Attributes are read
            // once per key and reused by FieldRetrieved.
            string cacheKeyName = $"{_dtoNew.GetType().FullName}+{e.FieldName}";
            if (!_customAttributeCache.ContainsKey(cacheKeyName))
            {
                PropertyInfo propertyInfo = _dtoNew.GetType().GetProperty(e.FieldName, BindingFlags.Public | BindingFlags.Instance);
                _customAttributeCache.Add(cacheKeyName, new List<Attribute>(propertyInfo.GetCustomAttributes<Attribute>(false)));
            }

            foreach (var attribute in _customAttributeCache[cacheKeyName] ?? new List<Attribute>())
            {
                switch (attribute)
                {
                    // A string pick-list property gets a LookUpEdit; Handled makes the layout
                    // control keep this choice.
                    case StringPickListAttribute _:
                        e.EditorType = typeof(LookUpEdit);
                        e.Handled = true;
                        break;
                    // Id 0 marks an item not yet saved, so the field is hidden on new items and
                    // shown again once the item has a stored Id.
                    case ExcludeFromNewObjectAttribute _:
                        var dataLayoutControl = sender as DataLayoutControl;
                        var dataSource = dataLayoutControl.DataSource as BindingSource;
                        var currentDto = dataSource.Current as ReferenceTableDtoBase;

                        // Removes the field from display in new rows.
                        if (currentDto.Id == 0)
                        {
                            e.Visible = false;
                            e.Handled = true;
                        }

                        break;
                }
            }

            // Int and decimal fields would default to a TextEdit; they get a SpinEdit unless an
            // attribute has already chosen the editor, and FieldRetrieved then configures that
            // SpinEdit.
            if (e.DataType == typeof(int) || e.DataType == typeof(decimal))
            {
                if (!e.Handled && e.EditorType == typeof(TextEdit))
                {
                    e.EditorType = typeof(SpinEdit);
                    e.Handled = true;
                }
            }

            // Applies the OnPropertyChanged mode per field, so the bound DTO takes each value as
            // it changes instead of only on validation.
            e.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// The getter passes through to the base; the setter returns early when the value is unchanged.
    /// </summary>
    public override string Text
    {
        get
        {
            try
            {
                _logAdapter.TraceEnter(traceLevel: 3);
                return base.Text;
            }
            catch (Exception ex)
            {
                _logAdapter.TraceLeave(ex, traceLevel: 3);
                throw;
            }
            finally
            {
                _logAdapter.TraceLeave(traceLevel: 3);
            }
        }
        set
        {
            try
            {
                _logAdapter.TraceEnter(new { value }, traceLevel: 3);
                if (value == base.Text)
                    return;
                base.Text = value;
            }
            catch (Exception ex)
            {
                _logAdapter.TraceLeave(ex, traceLevel: 3);
                throw;
            }
            finally
            {
                _logAdapter.TraceLeave(traceLevel: 3);
            }
        }
    }
    /// <summary>
    /// Configures each generated editor from its cached attributes and registers it by control name
    /// in the registries that validation uses. It also attaches the dirty tracking, the validation
    /// handlers and, for Density, the search button that opens the NCV popup.
    /// </summary>
    private void dataLayoutControl1_FieldRetrieved(object sender, FieldRetrievedEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            string cacheKeyName = $"{_dtoNew.GetType().FullName}+{e.FieldName}";
            // SpinEdit and DateEdit both derive from TextEdit in DevExpress, so their cases must
            // come before the TextEdit case. An editor matching none of these cases is not
            // registered in _currentFormControls.
            switch (e.Control)
            {
                case SpinEdit spinControl:
                    // Range bounds are converted to decimal for the spin limits, so a property
                    // with Range(0, 100) gets MinValue 0 and MaxValue 100.
                    RangeAttribute rangeRestriction = _customAttributeCache[cacheKeyName].FirstOrDefault(x => x is RangeAttribute) as RangeAttribute;
                    if (rangeRestriction != null)
                    {
                        spinControl.Properties.MinValue = Convert.ToDecimal(rangeRestriction.Minimum);
                        spinControl.Properties.MaxValue = Convert.ToDecimal(rangeRestriction.Maximum);
                    }

                    NullHandlingAttribute nullHandlingAttribute = _customAttributeCache[cacheKeyName]
                            .FirstOrDefault(x => x is NullHandlingAttribute) as NullHandlingAttribute;
                    // Without this attribute, AllowNullInput keeps the spin editor's default.
                    if (nullHandlingAttribute != null)
                    {
                        spinControl.Properties.AllowNullInput =
                            nullHandlingAttribute.AllowNull ? DefaultBoolean.True : DefaultBoolean.False;

                        if (nullHandlingAttribute.AllowNull == true)
                        {
                            // The clear button sets EditValue to null, which raises
                            // EditValueChanged and so marks the item dirty.
                            var clearEditorButton = new EditorButton(ButtonPredefines.Clear);
                            clearEditorButton.Click += (o, args) => { spinControl.EditValue = null; };
                            spinControl.Properties.Buttons.Add(clearEditorButton);
                            spinControl.Properties.NullText = nullHandlingAttribute.NullText;
                        }
                    }

                    // Numeric mask with decimal values: insignificant zeros and a trailing
                    // separator are hidden, so 12.500 shows as 12.5 and 3.0 as 3.
                    spinControl.Properties.MaskSettings.Configure<MaskSettings<MaskType>.Numeric>(x =>
                    {
                        x.MaskExpression = $@"###########0.###############";
                        x.HideInsignificantZeros = true;
                        x.AutoHideDecimalSeparator = true;
                        x.ValueType = typeof(decimal);
                    });
                    _currentFormControls.Add(spinControl.Name, spinControl);
                    break;
                case DateEdit dateControl:
                    // A date can't be set later than the effective date of the snapshot.
                    dateControl.Properties.MaxValue = _dtoOriginal.EffectiveDate;
                    _currentFormControls.Add(dateControl.Name, dateControl);
                    break;
                case TextEdit textControl:
                    _currentFormControls.Add(textControl.Name, textControl);
                    // Matches any field whose name contains "Unit", such as Unit or DensityUnit.
                    if (e.FieldName.Contains("Unit"))
                    {
                        textControl.Properties.Mask.MaskType = MaskType.RegEx;
                        // Allows letters, the digit 3 or a superscript ³ on each side of a single
                        // slash, such as "GJ/m3" or "kg/m³"; spaces, other digits and a second
                        // slash can't be typed.
                        textControl.Properties.Mask.EditMask = @"[a-zA-Z3³]+\/[a-zA-Z3³]+";
                        textControl.Validating += TextEditUnit_Validating;
                    }

                    break;
            }

            // These names drive AnyRequiredFieldsEmpty, which keeps Save disabled while any of
            // them is empty.
            if ((_customAttributeCache[cacheKeyName].FirstOrDefault(x => x is RequiredAttribute) as
                RequiredAttribute) != null)
            {
                _requiredFields.Add(e.Control.Name);
            }

            // Marks the item dirty on any value change once binding has finished.
            if (e.RepositoryItem != null)
                e.RepositoryItem.EditValueChanged += (o, args) =>
                {
                if (!_isBinding)
                    IsDirty = true;
            };
            // An editor is disabled when its property carries DisableColumnAttribute;
            // TextEditUnit_Validating skips disabled unit editors.
            e.Control.Enabled = !_customAttributeCache[cacheKeyName].Where(x => x is DisableColumnAttribute).Any();


            // Unit fields skip this block because TextEditUnit_Validating already calls
            // Control_Validating after its own checks.
            if (!e.FieldName.Contains("Unit"))
            {
                // The cast assumes Density got a SpinEdit, which FieldRetrieving arranges for int
                // or decimal properties.
                if (e.FieldName == "Density")
                {
                    var densityControl = e.Control as SpinEdit;

                    var editorButton = new EditorButton(ButtonPredefines.Search)
                    {
                        ToolTip = @"Search for IPCC NCV to back-calculate density"
                    };
                    densityControl.Properties.Buttons.Add(editorButton);

                    densityControl.ButtonClick += (o, args) =>
                    {
                        // Back-calculation yields mass per volume, so it needs a volume-based NCV
                        // unit.
                        if (!_isNCVVolumeUnit)
                        {
                            XtraMessageBox.Show("Density back-calculation is only allowed for volume based NCV Units");
                            return;
                        }

                        if (args.Button.Kind != ButtonPredefines.Search) return;

                        // Opens the popup to the right of and below the density editor: 20 pixels
                        // past its width, and half the popup's height below its bottom edge.
                        var point = FindForm().PointToScreen(densityControl.Location);
                        point.Offset(densityControl.Width + 20, densityControl.Height + pccDensity.Height / 2);
                        pccDensity.ShowPopup(point);
                    };
                }

                // Each non-unit field starts without an error, so HasError only reacts to fields
                // that have failed validation.
                if (!_formFieldErrors.ContainsKey(e.Control.Name))
                {
                    _formFieldErrors.Add(e.Control.Name, false);
                }

                e.Control.Validating += Control_Validating;
            }
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Shared validation. A decimal value of 0 sets an error and any other decimal clears it, while
    /// other value types keep whatever ErrorText another handler set. The dynamic rules then run,
    /// the control's flag is stored, and Save is recomputed. Example: a Density of 0 sets the
    /// error, the flag becomes true and Save stays disabled until a nonzero value is entered.
    /// </summary>
    private void Control_Validating(object sender, CancelEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            BaseEdit control = sender as BaseEdit;

            if (control.EditValue is decimal zeroValue)
                if (zeroValue == 0)
                {
                    control.ErrorText = "Value should be greater or less than 0.";
                }
                else
                {
                    control.ErrorText = string.Empty;
                }

            // The rules are checked for the whole form on every validation, so editing the NCV
            // unit also updates what density needs.
            CheckForRequiredFieldChanges();

            // The flag is read after both the zero check and the rules, so a "required" message
            // counts as an error too.
            bool hasError = control.ErrorText != String.Empty;
            _formFieldErrors[control.Name] = hasError;

            // Disable save button if any required fields are empty or if the control has an error string set
            bbiSave.Enabled = !AnyRequiredFieldsEmpty() && !HasError();
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    private void LookUpEdit_Changing(object sender, ChangingEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            var referenceTableNCV = _dtoNew as ReferenceTableNCVDto;

            if (!(referenceTableNCV.Density <= 0) && referenceTableNCV.Density != null)
                if (XtraMessageBox.Show("Setting a Fallback NCV will overwrite the current density value. Are you sure you want to?", "Overwrite?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    e.Cancel = true;
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Density comes from the item's volume NCV in terajoules per its own denominator unit, divided
    /// by the chosen IPCC NCV in terajoules per kilogram, giving kilograms per that volume unit.
    /// Example: 0.036 TJ/m3 divided by 0.00004 TJ/kg gives 900 kg/m3, which is written to both
    /// density editors.
    /// </summary>
    private void BackCalculateDensity(int selectedId)
    {
        try
        {
            _logAdapter.TraceEnter(new { selectedId }, traceLevel: 2);

            var referenceTableNCVDto = _dtoNew as ReferenceTableNCVDto;
            // Single throws unless exactly one row has this Id; the Id comes from a row of the
            // popup grid, whose rows are this list.
            var selectedReferenceTable = _ipccNcvs.Single(x => x.Id == selectedId);

            // IPCC NCVs coefficient = kg/TJ
            var volumeUnitsParsed = UnitExtensions.ParseCompoundQuantity(referenceTableNCVDto.Unit, (double)referenceTableNCVDto.NCV);
            var ipccNcvUnitsParsed = UnitExtensions.ParseCompoundQuantity(selectedReferenceTable.Unit, (double)selectedReferenceTable.NCV);

            CompoundQuantity calculation =
            new(UnitsNet.Units.MassUnit.Kilogram, volumeUnitsParsed.DenominatorUnit, volumeUnitsParsed.As(UnitsNet.Units.EnergyUnit.Terajoule, volumeUnitsParsed.DenominatorUnit) / ipccNcvUnitsParsed.As(UnitsNet.Units.EnergyUnit.Terajoule, UnitsNet.Units.MassUnit.Kilogram));

            (_currentFormControls["DensitySpinEdit"] as BaseEdit).EditValue = (decimal)calculation.Value;
            (_currentFormControls["DensityUnitTextEdit"] as BaseEdit).EditValue = calculation.UnitAbbreviations("/");

            // Validation runs again for both editors, so their error flags, the dynamic rules and
            // Save reflect the values just set in code.
            Control_Validating(_currentFormControls["DensitySpinEdit"], null);
            Control_Validating(_currentFormControls["DensityUnitTextEdit"], null);
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Checks a unit editor's text. Any unit must parse; the NCV unit needs an energy numerator and
    /// a volume or mass denominator, and the density unit needs mass over volume. The error is
    /// stored on the editor, and then Control_Validating records the flag and recomputes Save.
    /// </summary>
    private void TextEditUnit_Validating(object sender, CancelEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            TextEdit textEdit = sender as TextEdit;
            // Reads Text, the masked text the user sees, rather than EditValue.
            string value = textEdit.Text;
            string errorMessage = string.Empty;

            // A blank or disabled unit editor leaves its ErrorText, flag and Save untouched.
            if (textEdit.Enabled && !string.IsNullOrWhiteSpace(value))
            {
                // First check if we can parse the unit.
                if (!UnitExtensions.TryParseCompoundQuantity(value, 1, out CompoundQuantity unitParsed))
                {
                    errorMessage = "Unit is not valid.";
                    // A unit that can't be parsed sets the error and records it through
                    // Control_Validating, then returns before the type checks, which would parse
                    // it again.
                    bbiSave.Enabled = string.IsNullOrWhiteSpace(errorMessage);
                    textEdit.ErrorText = errorMessage;
                    e.Cancel = !string.IsNullOrWhiteSpace(errorMessage);
                    Control_Validating(sender, e);
                    return;
                }

                // NCV must be energy based denominator must be volume or mass based.
                if (textEdit.Name == "UnitTextEdit")
                {
                    // Parsed with a magnitude of 1 because only the units are inspected here.
                    CompoundQuantity unitParsedOne = UnitExtensions.ParseCompoundQuantity(value, 1);

                    if (!UnitExtensions.IsEnergyUnit(unitParsedOne.NumeratorUnit))
                        errorMessage = "NCV unit's numerator must be energy based.";

                    // Set even when the numerator check failed, so the density rules follow the
                    // denominator alone.
                    _isNCVVolumeUnit = UnitExtensions.IsVolumeUnit(unitParsedOne.DenominatorUnit);
                    if (!_isNCVVolumeUnit && !UnitExtensions.IsMassUnit(unitParsedOne.DenominatorUnit))
                    {
                        string denominatorError = "NCV unit's denominator must be volume or mass based.";
                        // Both messages are joined when both checks fail. Example: "MJ/kg" passes;
                        // "kg/m3" fails only the numerator and sets the volume flag; "kg/s" fails
                        // both.
                        errorMessage = string.IsNullOrWhiteSpace(errorMessage) ? denominatorError : $"{errorMessage} {denominatorError}";
                    }
                }

                // Density must be mass numerator with volume denominator.
                if (textEdit.Name == "DensityUnitTextEdit")
                {
                    CompoundQuantity unitParsedOne = UnitExtensions.ParseCompoundQuantity(value, 1);

                    if (!UnitExtensions.IsMassUnit(unitParsedOne.NumeratorUnit))
                        errorMessage = "Density unit's numerator must be mass based.";

                    if (!UnitExtensions.IsVolumeUnit(unitParsedOne.DenominatorUnit))
                    {
                        string denominatorError = "Density unit's denominator must be volume based.";
                        errorMessage = string.IsNullOrWhiteSpace(errorMessage) ? denominatorError : $"{errorMessage} {denominatorError}";
                    }
                }

                // Save is set from this editor alone here and then recomputed from every flag by
                // the Control_Validating call below.
                bbiSave.Enabled = string.IsNullOrWhiteSpace(errorMessage);
                textEdit.ErrorText = errorMessage;
                // Cancel is set on error, but the control uses
                // AutoValidate.EnableAllowFocusChange, so focus can still move on.
                e.Cancel = !string.IsNullOrWhiteSpace(errorMessage);
                Control_Validating(sender, e);
            }
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Returns true at the first required editor whose EditValue is null or a blank string;
    /// non-string values, including 0, count as filled. Only names present in both _requiredFields
    /// and _currentFormControls are checked.
    /// </summary>
    private bool AnyRequiredFieldsEmpty()
    {
        try
        {
            _logAdapter.TraceEnter(traceLevel: 2);
            // Get all controls of interest. These are the controls that are required.
            // Get the value of each edit control
            foreach (var item in _currentFormControls.Where(x => _requiredFields.Contains(x.Key)))
            {
                BaseEdit control = item.Value as BaseEdit;

                if (control.EditValue != null)
                    if (!(control.EditValue is string) || !string.IsNullOrWhiteSpace(control.EditValue?.ToString()))
                        continue;

                return true;
            }

            return false;
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    #endregion Form Methods

    #region Action Handlers

    /// <summary>
    /// Closes the host form unless the item is dirty and the user cancels the prompt.
    /// </summary>
    private void bbiClose_ItemClick(object sender, ItemClickEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            if (ContinueIfDirty())
                Close();
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Answering No leaves everything unchanged. Otherwise ItemDeleted is raised, which also clears
    /// IsDirty, and then the delete request is sent to the client and awaited.
    /// </summary>
    private async void bbiDelete_ItemClick(object sender, ItemClickEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            if (XtraMessageBox.Show("Are you sure you want to delete this item?", "Delete?", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.No) return;
            OnRaiseItemDeleted(new(_dtoNew, 0, false));
            await this._referenceTableClient.DeleteReferenceTableItemAsync(this._dtoNew);
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// The registries are cleared because RetrieveFields registers every editor again and
    /// Dictionary.Add would throw on the existing names. The dynamic rules stay registered because
    /// they look editors up by name. The volume flag returns to false until the unit is validated
    /// again.
    /// </summary>
    private void bbiReset_ItemClick(object sender, ItemClickEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            if (ContinueIfDirty())
            {
                _dtoNew = CreateCopyOfSpecificType(_dtoOriginal, _referenceTableType);
                _currentFormControls.Clear();
                _formFieldErrors.Clear();
                _requiredFields.Clear();
                _isNCVVolumeUnit = false;
                BindTargetObject();
                UpdateButtons();
            }
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Returns true at once when nothing changed; otherwise only Cancel in the prompt stops the
    /// caller.
    /// </summary>
    private bool ContinueIfDirty()
    {
        try
        {
            _logAdapter.TraceEnter(traceLevel: 2);
            if (IsDirty == false)
                return true;
            return XtraMessageBox.Show("Are you sure?", "Reset changes...", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.Cancel;
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// The client saves the item, and then the returned object becomes the bound item and the new
    /// snapshot. Listeners are told, dirty state is cleared and the host form closes. If the client
    /// call throws, none of these steps run.
    /// </summary>
    private async Task SaveItemAsync()
    {
        try
        {
            _logAdapter.TraceEnter(traceLevel: 2);
            // Later saves, deletes and the ItemSaved event use the object the client returned, not
            // the one that was edited.
            ReferenceTableDtoBase result = await _referenceTableClient.AddOrUpdateReferenceTableItemAsync(_dtoNew);
            _dtoNew = result;
            OnRaiseItemSaved(new(_dtoNew));
            bbiSave.Enabled = false;
            // A fresh snapshot means Reset now restores the saved state.
            _dtoOriginal = CreateCopyOfSpecificType(_dtoNew, _referenceTableType);
            IsDirty = false;
            // Even plain Save closes the host form.
            Close();
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Same path as Save; this button is hidden in the designer.
    /// </summary>
    private async void bbiSaveAndClose_ItemClick(object sender, ItemClickEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            await SaveItemAsync();
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Delegates to SaveItemAsync, which closes the host form when it finishes.
    /// </summary>
    private async void bbiSave_ItemClick(object sender, ItemClickEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            await SaveItemAsync();
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Closes the hosting form, so the control must be placed on a form; ParentForm is null
    /// otherwise.
    /// </summary>
    private void Close()
    {
        try
        {
            _logAdapter.TraceEnter(traceLevel: 2);
            ParentForm.Close();
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    #endregion Action Handlers

    #region Events

    /// <summary>
    /// True only inside BindTargetObject, while the editors receive their initial values.
    /// </summary>
    private bool _isBinding;

    public event EventHandler<ItemSavedEventArgs> ItemSaved;
    public event EventHandler<ItemDeletedEventArgs<ReferenceTableDtoBase>> ItemDeleted;
    /// <summary>
    /// Raised on every assignment to IsDirty, even when the value does not change.
    /// </summary>
    public event EventHandler<EventArgs> IsDirtyChanged;

    protected virtual void OnRaiseItemSaved(ItemSavedEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { e }, traceLevel: 2);
            ItemSaved?.Invoke(this, e);
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    protected virtual void OnRaiseIsDirtyChanged()
    {
        try
        {
            _logAdapter.TraceEnter(traceLevel: 2);
            IsDirtyChanged?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Clears dirty state after the handlers run, so later prompts in ContinueIfDirty do not
    /// appear.
    /// </summary>
    private void OnRaiseItemDeleted(ItemDeletedEventArgs<ReferenceTableDtoBase> e)
    {
        try
        {
            _logAdapter.TraceEnter(new { e }, traceLevel: 2);
            ItemDeleted?.Invoke(this, e);
            IsDirty = false;
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    private bool _isDirty;

    /// <summary>
    /// The setter is private, so only this control changes dirty state; each assignment updates the
    /// ribbon and raises IsDirtyChanged.
    /// </summary>
    public bool IsDirty
    {
        get
        {
            try
            {
                _logAdapter.TraceEnter(traceLevel: 3);
                return _isDirty;
            }
            catch (Exception ex)
            {
                _logAdapter.TraceLeave(ex, traceLevel: 3);
                throw;
            }
            finally
            {
                _logAdapter.TraceLeave(traceLevel: 3);
            }
        }
        private set
        {
            try
            {
                _logAdapter.TraceEnter(new { value }, traceLevel: 3);
                _isDirty = value;
                // The Modified label shows only while dirty, and Reset is enabled only while
                // dirty.
                bsiModified.Visibility = _isDirty ? BarItemVisibility.OnlyInRuntime : BarItemVisibility.Never;
                bbiReset.Enabled = _isDirty;
                OnRaiseIsDirtyChanged();
            }
            catch (Exception ex)
            {
                _logAdapter.TraceLeave(ex, traceLevel: 3);
                throw;
            }
            finally
            {
                _logAdapter.TraceLeave(traceLevel: 3);
            }
        }
    }

    /// <summary>
    /// Exposes this control's ribbon, which holds the Save and Reset commands, to the host.
    /// </summary>
    public RibbonControl RibbonControl
    {
        get
        {
            try
            {
                _logAdapter.TraceEnter(traceLevel: 3);
                return mainRibbonControl;
            }
            catch (Exception ex)
            {
                _logAdapter.TraceLeave(ex, traceLevel: 3);
                throw;
            }
            finally
            {
                _logAdapter.TraceLeave(traceLevel: 3);
            }
        }
    }

    public event EventHandler<ItemSavingEventArgs> ItemSaving;

    /// <summary>
    /// Returns true when no handler set Cancel.
    /// </summary>
    protected virtual bool OnRaiseItemSaving(ItemSavingEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { e }, traceLevel: 2);
            ItemSaving?.Invoke(this, e);
            return !e.Cancel;
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Delete is enabled only when the snapshot's Id is above 0, meaning a stored item; it reads
    /// the snapshot, so unsaved edits don't affect it.
    /// </summary>
    public void UpdateButtons()
    {
        try
        {
            _logAdapter.TraceEnter(traceLevel: 1);
            if (_dtoOriginal.Id <= 0)
                bbiDelete.Enabled = false;
            else
                bbiDelete.Enabled = true;
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 1);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 1);
        }
    }

    public bool HasSameTarget(IEditorControl editorControl)
    {
        try
        {
            _logAdapter.TraceEnter(new { editorControl }, traceLevel: 1);
            throw new NotSupportedException();
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 1);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 1);
        }
    }

    /// <summary>
    /// True when any control's stored flag is set.
    /// </summary>
    private bool HasError()
    {
        try
        {
            _logAdapter.TraceEnter(traceLevel: 2);
            return _formFieldErrors.Values.Any(x => x);
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }
    /// <summary>
    /// Asks before overwriting only when the density spin value is nonzero, and declining leaves
    /// the popup open. First() relies on a selected row, which the SelectionChanged handler ensures
    /// by enabling OK only while one exists.
    /// </summary>
    private void sbPopupOk_Click(object sender, EventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            var numComponent = _currentFormControls["DensitySpinEdit"] as SpinEdit;

            // Data already exists and they are attempting to overwrite it.
            if (numComponent.Value != 0 && XtraMessageBox.Show("Setting a Fallback NCV will overwrite the current density value. Are you sure you want to?", "Overwrite?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                return;

            var gridView = gcDensityPopup.Views[0] as GridView;
            ReferenceTableNCVDto row = gridView.GetRow(gridView.GetSelectedRows().First()) as ReferenceTableNCVDto;
            BackCalculateDensity(row.Id);
            pccDensity.HidePopup();
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Clearing the selection also disables OK through the SelectionChanged handler before the
    /// popup closes.
    /// </summary>
    private void sbPopupCancel_Click(object sender, EventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            var gridView = gcDensityPopup.Views[0] as GridView;
            gridView.ClearSelection();
            pccDensity.HidePopup();
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// OK is enabled exactly while the grid has at least one selected row.
    /// </summary>
    private void gvDensityPopup_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
    {
        try
        {
            _logAdapter.TraceEnter(new { sender, e }, traceLevel: 2);
            sbPopupOk.Enabled = gvDensityPopup.GetSelectedRows().Any();
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    #endregion Events

    #region BL
    /// <summary>
    /// Each rule is evaluated again: a true rule shows its message and adds the field to the
    /// required names, and a false one removes the field. With several rules on one field, the last
    /// rule evaluated decides its required state.
    /// </summary>
    private void CheckForRequiredFieldChanges()
    {
        try
        {
            _logAdapter.TraceEnter(traceLevel: 2);
            foreach (var controlName in _dynamicallyRequiredFieldsAndRules)
            {
                foreach (var rule in controlName.Value)
                {
                    if (rule.Item1())
                    {
                        (_currentFormControls[controlName.Key] as BaseEdit).ErrorText = rule.Item2;
                        if (!_requiredFields.Contains(controlName.Key))
                            _requiredFields.Add(controlName.Key);
                    }
                    else
                    {
                        var refVar = _currentFormControls[controlName.Key] as BaseEdit;

                        // Only messages containing "required" are cleared, so unit-format or
                        // zero-value errors set by other handlers stay.
                        if (refVar.ErrorText.Contains("required"))
                            refVar.ErrorText = string.Empty;

                        // Remove does nothing if the name is absent.
                        _requiredFields.Remove(controlName.Key);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    #endregion BL


    #region Generated Code

    /// <summary>
    /// Disposes the designer container, which owns the binding source and the popup container, then
    /// the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        try
        {
            _logAdapter.TraceEnter(new { disposing }, traceLevel: 2);
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

    /// <summary>
    /// Builds the designer layout. The ribbon group shows Save and Reset (Close is hidden), the
    /// Save And Close and Save And New items are hidden, the status bar holds the Modified label,
    /// and the popup holds a read-only NCV grid with OK and Cancel. Field retrieval, Load and
    /// AutoValidate with focus change allowed are also wired here.
    /// </summary>
    private void InitializeComponent()
    {
        try
        {
            _logAdapter.TraceEnter(traceLevel: 2);
            components = new Container();
            dataLayoutControl1 = new DataLayoutControl();
            layoutControlGroup1 = new LayoutControlGroup();
            mainRibbonControl = new RibbonControl();
            bbiSave = new BarButtonItem();
            bbiSaveAndClose = new BarButtonItem();
            bbiSaveAndNew = new BarButtonItem();
            bbiReset = new BarButtonItem();
            bbiDelete = new BarButtonItem();
            bbiClose = new BarButtonItem();
            bsiModified = new BarStaticItem();
            mainRibbonPage = new RibbonPage();
            mainRibbonPageGroup = new RibbonPageGroup();
            ribbonStatusBar1 = new RibbonStatusBar();
            bindingSource1 = new BindingSource(components);
            layoutControl1 = new LayoutControl();
            Root = new LayoutControlGroup();
            layoutControlItem2 = new LayoutControlItem();
            pccDensity = new PopupControlContainer(components);
            lcPopup = new LayoutControl();
            sbPopupOk = new SimpleButton();
            sbPopupCancel = new SimpleButton();
            gcDensityPopup = new GridControl();
            gvDensityPopup = new GridView();
            layoutControlGroup2 = new LayoutControlGroup();
            layoutControlItem1 = new LayoutControlItem();
            layoutControlItem3 = new LayoutControlItem();
            layoutControlItem4 = new LayoutControlItem();
            emptySpaceItem1 = new EmptySpaceItem();
            emptySpaceItem2 = new EmptySpaceItem();
            emptySpaceItem3 = new EmptySpaceItem();
            colFuel = new GridColumn();
            colDisplayValue = new GridColumn();
            colNCV = new GridColumn();
            colStationaryOrMobile = new GridColumn();
            colTier = new GridColumn();
            colUnit = new GridColumn();
            ((System.ComponentModel.ISupportInitialize)dataLayoutControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)mainRibbonControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)bindingSource1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControl1).BeginInit();
            layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)Root).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pccDensity).BeginInit();
            pccDensity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lcPopup).BeginInit();
            lcPopup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gcDensityPopup).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gvDensityPopup).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem4).BeginInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem3).BeginInit();
            SuspendLayout();
            // 
            // dataLayoutControl1
            // 
            dataLayoutControl1.AllowCustomization = false;
            dataLayoutControl1.Location = new Point(12, 12);
            dataLayoutControl1.Name = "dataLayoutControl1";
            dataLayoutControl1.Root = layoutControlGroup1;
            dataLayoutControl1.Size = new Size(1083, 543);
            dataLayoutControl1.TabIndex = 0;
            dataLayoutControl1.FieldRetrieved += dataLayoutControl1_FieldRetrieved;
            dataLayoutControl1.FieldRetrieving += dataLayoutControl1_FieldRetrieving;
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.EnableIndentsWithoutBorders = DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Name = "Root";
            layoutControlGroup1.Size = new Size(1083, 543);
            layoutControlGroup1.TextVisible = false;
            // 
            // mainRibbonControl
            // 
            mainRibbonControl.ExpandCollapseItem.Id = 0;
            mainRibbonControl.Items.AddRange(new BarItem[] { mainRibbonControl.ExpandCollapseItem, mainRibbonControl.SearchEditItem, bbiSave, bbiSaveAndClose, bbiSaveAndNew, bbiReset, bbiDelete, bbiClose, bsiModified });
            mainRibbonControl.Location = new Point(0, 0);
            mainRibbonControl.MaxItemId = 11;
            mainRibbonControl.Name = "mainRibbonControl";
            mainRibbonControl.Pages.AddRange(new RibbonPage[] { mainRibbonPage });
            mainRibbonControl.RibbonStyle = RibbonControlStyle.Office365;
            mainRibbonControl.ShowApplicationButton = DefaultBoolean.False;
            mainRibbonControl.Size = new Size(1107, 132);
            mainRibbonControl.StatusBar = ribbonStatusBar1;
            mainRibbonControl.ToolbarLocation = RibbonQuickAccessToolbarLocation.Hidden;
            // 
            // bbiSave
            // 
            bbiSave.Caption = "Save";
            bbiSave.CausesValidation = true;
            bbiSave.Id = 2;
            bbiSave.ImageOptions.ImageUri.Uri = "Save";
            bbiSave.Name = "bbiSave";
            bbiSave.ItemClick += bbiSave_ItemClick;
            // 
            // bbiSaveAndClose
            // 
            bbiSaveAndClose.Caption = "Save And Close";
            bbiSaveAndClose.CausesValidation = true;
            bbiSaveAndClose.Id = 3;
            bbiSaveAndClose.ImageOptions.ImageUri.Uri = "SaveAndClose";
            bbiSaveAndClose.Name = "bbiSaveAndClose";
            bbiSaveAndClose.Visibility = BarItemVisibility.Never;
            bbiSaveAndClose.ItemClick += bbiSaveAndClose_ItemClick;
            // 
            // bbiSaveAndNew
            // 
            bbiSaveAndNew.Caption = "Save And New";
            bbiSaveAndNew.CausesValidation = true;
            bbiSaveAndNew.Id = 4;
            bbiSaveAndNew.ImageOptions.ImageUri.Uri = "SaveAndNew";
            bbiSaveAndNew.Name = "bbiSaveAndNew";
            bbiSaveAndNew.Visibility = BarItemVisibility.Never;
            // 
            // bbiReset
            // 
            bbiReset.Caption = "Reset Changes";
            bbiReset.Enabled = false;
            bbiReset.Id = 5;
            bbiReset.ImageOptions.ImageUri.Uri = "Reset";
            bbiReset.Name = "bbiReset";
            bbiReset.ItemClick += bbiReset_ItemClick;
            // 
            // bbiDelete
            // 
            bbiDelete.Caption = "Delete";
            bbiDelete.Id = 6;
            bbiDelete.ImageOptions.ImageUri.Uri = "Delete";
            bbiDelete.Name = "bbiDelete";
            bbiDelete.ItemClick += bbiDelete_ItemClick;
            // 
            // bbiClose
            // 
            bbiClose.Caption = "Cancel";
            bbiClose.Id = 7;
            bbiClose.ImageOptions.ImageUri.Uri = "Close";
            bbiClose.Name = "bbiClose";
            bbiClose.Visibility = BarItemVisibility.Never;
            bbiClose.ItemClick += bbiClose_ItemClick;
            // 
            // bsiModified
            // 
            bsiModified.Alignment = BarItemLinkAlignment.Right;
            bsiModified.Caption = "Modified";
            bsiModified.Id = 10;
            bsiModified.ItemAppearance.Normal.ForeColor = Color.FromArgb(255, 128, 128);
            bsiModified.ItemAppearance.Normal.Options.UseForeColor = true;
            bsiModified.Name = "bsiModified";
            bsiModified.Visibility = BarItemVisibility.Never;
            bsiModified.VisibleInSearchMenu = false;
            // 
            // mainRibbonPage
            // 
            mainRibbonPage.Groups.AddRange(new RibbonPageGroup[] { mainRibbonPageGroup });
            mainRibbonPage.MergeOrder = 99;
            mainRibbonPage.Name = "mainRibbonPage";
            mainRibbonPage.Text = "Edit Item Actions";
            // 
            // mainRibbonPageGroup
            // 
            mainRibbonPageGroup.AllowTextClipping = false;
            mainRibbonPageGroup.CaptionButtonVisible = DefaultBoolean.False;
            mainRibbonPageGroup.ItemLinks.Add(bbiSave);
            mainRibbonPageGroup.ItemLinks.Add(bbiReset);
            mainRibbonPageGroup.ItemLinks.Add(bbiClose);
            mainRibbonPageGroup.Name = "mainRibbonPageGroup";
            mainRibbonPageGroup.Text = "Tasks";
            // 
            // ribbonStatusBar1
            // 
            ribbonStatusBar1.ItemLinks.Add(bsiModified);
            ribbonStatusBar1.Location = new Point(0, 673);
            ribbonStatusBar1.Name = "ribbonStatusBar1";
            ribbonStatusBar1.Ribbon = mainRibbonControl;
            ribbonStatusBar1.Size = new Size(1107, 26);
            // 
            // bindingSource1
            // 
            // 
            // layoutControl1
            // 
            layoutControl1.Controls.Add(dataLayoutControl1);
            layoutControl1.Dock = DockStyle.Fill;
            layoutControl1.Location = new Point(0, 132);
            layoutControl1.Name = "layoutControl1";
            layoutControl1.Root = Root;
            layoutControl1.Size = new Size(1107, 567);
            layoutControl1.TabIndex = 4;
            layoutControl1.Text = "layoutControl1";
            // 
            // Root
            // 
            Root.EnableIndentsWithoutBorders = DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Items.AddRange(new BaseLayoutItem[] { layoutControlItem2 });
            Root.Name = "Root";
            Root.Size = new Size(1107, 567);
            Root.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            layoutControlItem2.Control = dataLayoutControl1;
            layoutControlItem2.Location = new Point(0, 0);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Size = new Size(1087, 547);
            layoutControlItem2.TextSize = new Size(0, 0);
            layoutControlItem2.TextVisible = false;
            // 
            // pccDensity
            // 
            pccDensity.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pccDensity.Controls.Add(lcPopup);
            pccDensity.Location = new Point(368, 69);
            pccDensity.Name = "pccDensity";
            pccDensity.Ribbon = mainRibbonControl;
            pccDensity.Size = new Size(480, 279);
            pccDensity.TabIndex = 6;
            pccDensity.Visible = false;
            // 
            // lcPopup
            // 
            lcPopup.Controls.Add(sbPopupOk);
            lcPopup.Controls.Add(sbPopupCancel);
            lcPopup.Controls.Add(gcDensityPopup);
            lcPopup.Dock = DockStyle.Fill;
            lcPopup.Location = new Point(0, 0);
            lcPopup.Name = "lcPopup";
            lcPopup.Root = layoutControlGroup2;
            lcPopup.Size = new Size(480, 279);
            lcPopup.TabIndex = 0;
            lcPopup.Text = "layoutControl2";
            // 
            // sbPopupOk
            // 
            sbPopupOk.Enabled = false;
            sbPopupOk.Location = new Point(252, 245);
            sbPopupOk.MaximumSize = new Size(100, 22);
            sbPopupOk.MinimumSize = new Size(100, 22);
            sbPopupOk.Name = "sbPopupOk";
            sbPopupOk.Size = new Size(100, 22);
            sbPopupOk.StyleController = lcPopup;
            sbPopupOk.TabIndex = 6;
            sbPopupOk.Text = "OK";
            sbPopupOk.Click += sbPopupOk_Click;
            // 
            // sbPopupCancel
            // 
            sbPopupCancel.Location = new Point(368, 245);
            sbPopupCancel.MaximumSize = new Size(100, 22);
            sbPopupCancel.MinimumSize = new Size(100, 22);
            sbPopupCancel.Name = "sbPopupCancel";
            sbPopupCancel.Size = new Size(100, 22);
            sbPopupCancel.StyleController = lcPopup;
            sbPopupCancel.TabIndex = 5;
            sbPopupCancel.Text = "Cancel";
            sbPopupCancel.Click += sbPopupCancel_Click;
            // 
            // gcDensityPopup
            // 
            gcDensityPopup.DataSource = typeof(ReferenceTableNCVDto);
            gcDensityPopup.Location = new Point(12, 12);
            gcDensityPopup.MainView = gvDensityPopup;
            gcDensityPopup.MenuManager = mainRibbonControl;
            gcDensityPopup.Name = "gcDensityPopup";
            gcDensityPopup.Size = new Size(456, 219);
            gcDensityPopup.TabIndex = 4;
            gcDensityPopup.ViewCollection.AddRange(new BaseView[] { gvDensityPopup });
            // 
            // gvDensityPopup
            // 
            gvDensityPopup.Columns.AddRange(new GridColumn[] { colFuel, colDisplayValue, colNCV, colUnit, colStationaryOrMobile, colTier });
            gvDensityPopup.GridControl = gcDensityPopup;
            gvDensityPopup.Name = "gvDensityPopup";
            gvDensityPopup.OptionsBehavior.ReadOnly = true;
            gvDensityPopup.OptionsView.ShowGroupPanel = false;
            gvDensityPopup.SelectionChanged += gvDensityPopup_SelectionChanged;
            // 
            // layoutControlGroup2
            // 
            layoutControlGroup2.EnableIndentsWithoutBorders = DefaultBoolean.True;
            layoutControlGroup2.GroupBordersVisible = false;
            layoutControlGroup2.Items.AddRange(new BaseLayoutItem[] { layoutControlItem1, layoutControlItem3, layoutControlItem4, emptySpaceItem1, emptySpaceItem2, emptySpaceItem3 });
            layoutControlGroup2.Name = "layoutControlGroup2";
            layoutControlGroup2.Size = new Size(480, 279);
            layoutControlGroup2.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = gcDensityPopup;
            layoutControlItem1.Location = new Point(0, 0);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new Size(460, 223);
            layoutControlItem1.TextSize = new Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            layoutControlItem3.Control = sbPopupCancel;
            layoutControlItem3.Location = new Point(356, 233);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.Size = new Size(104, 26);
            layoutControlItem3.TextSize = new Size(0, 0);
            layoutControlItem3.TextVisible = false;
            // 
            // layoutControlItem4
            // 
            layoutControlItem4.Control = sbPopupOk;
            layoutControlItem4.Location = new Point(240, 233);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.Size = new Size(104, 26);
            layoutControlItem4.TextSize = new Size(0, 0);
            layoutControlItem4.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.Location = new Point(0, 233);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new Size(240, 26);
            emptySpaceItem1.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            emptySpaceItem2.AllowHotTrack = false;
            emptySpaceItem2.Location = new Point(0, 223);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new Size(460, 10);
            emptySpaceItem2.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem3
            // 
            emptySpaceItem3.AllowHotTrack = false;
            emptySpaceItem3.Location = new Point(344, 233);
            emptySpaceItem3.Name = "emptySpaceItem3";
            emptySpaceItem3.Size = new Size(12, 26);
            emptySpaceItem3.TextSize = new Size(0, 0);
            // 
            // colFuel
            // 
            colFuel.FieldName = "Fuel";
            colFuel.Name = "colFuel";
            colFuel.Visible = true;
            colFuel.VisibleIndex = 0;
            // 
            // colDisplayValue
            // 
            colDisplayValue.FieldName = "DisplayValue";
            colDisplayValue.Name = "colDisplayValue";
            colDisplayValue.Visible = true;
            colDisplayValue.VisibleIndex = 1;
            // 
            // colNCV
            // 
            colNCV.FieldName = "NCV";
            colNCV.Name = "colNCV";
            colNCV.Visible = true;
            colNCV.VisibleIndex = 3;
            // 
            // colStationaryOrMobile
            // 
            colStationaryOrMobile.FieldName = "StationaryOrMobile";
            colStationaryOrMobile.Name = "colStationaryOrMobile";
            colStationaryOrMobile.Visible = true;
            colStationaryOrMobile.VisibleIndex = 4;
            // 
            // colTier
            // 
            colTier.FieldName = "Tier";
            colTier.Name = "colTier";
            colTier.Visible = true;
            colTier.VisibleIndex = 5;
            // 
            // colUnit
            // 
            colUnit.FieldName = "Unit";
            colUnit.Name = "colUnit";
            colUnit.Visible = true;
            colUnit.VisibleIndex = 2;
            // 
            // ReferenceTableItemEditorControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoValidate = AutoValidate.EnableAllowFocusChange;
            Controls.Add(pccDensity);
            Controls.Add(ribbonStatusBar1);
            Controls.Add(layoutControl1);
            Controls.Add(mainRibbonControl);
            Name = "ReferenceTableItemEditorControl";
            Size = new Size(1107, 699);
            Load += ReferenceTableItemEditorControl_Load;
            ((System.ComponentModel.ISupportInitialize)dataLayoutControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).EndInit();
            ((System.ComponentModel.ISupportInitialize)mainRibbonControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)bindingSource1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControl1).EndInit();
            layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)Root).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem2).EndInit();
            ((System.ComponentModel.ISupportInitialize)pccDensity).EndInit();
            pccDensity.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)lcPopup).EndInit();
            lcPopup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)gcDensityPopup).EndInit();
            ((System.ComponentModel.ISupportInitialize)gvDensityPopup).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlGroup2).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem1).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem3).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem4).EndInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).EndInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).EndInit();
            ((System.ComponentModel.ISupportInitialize)emptySpaceItem3).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        catch (Exception ex)
        {
            _logAdapter.TraceLeave(ex, traceLevel: 2);
            throw;
        }
        finally
        {
            _logAdapter.TraceLeave(traceLevel: 2);
        }
    }

        #endregion


        private DataLayoutControl dataLayoutControl1;
        private LayoutControlGroup layoutControlGroup1;
        private RibbonControl mainRibbonControl;
        private RibbonPage mainRibbonPage;
        private RibbonPageGroup mainRibbonPageGroup;
        /// <summary>
        /// Its CausesValidation setting is on, so clicking Save triggers validation of the focused
        /// editor first.
        /// </summary>
        private BarButtonItem bbiSave;
        private BarButtonItem bbiSaveAndClose;
        private BarButtonItem bbiSaveAndNew;
        private BarButtonItem bbiReset;
        private BarButtonItem bbiDelete;
        private BarButtonItem bbiClose;
        private BindingSource bindingSource1;
    private LayoutControl layoutControl1;
    private LayoutControlGroup Root;
    private LayoutControlItem layoutControlItem2;
    private BarStaticItem bsiModified;
    private RibbonStatusBar ribbonStatusBar1;
    /// <summary>
    /// Hidden popup holding the NCV grid; the density search button shows it next to the density
    /// editor.
    /// </summary>
    private PopupControlContainer pccDensity;
    private LayoutControl lcPopup;
    private SimpleButton sbPopupOk;
    private SimpleButton sbPopupCancel;
    /// <summary>
    /// Its data source is set to the loaded IPCC standard NCV list at the end of the constructor.
    /// </summary>
    private GridControl gcDensityPopup;
    private GridView gvDensityPopup;
    private LayoutControlGroup layoutControlGroup2;
    private LayoutControlItem layoutControlItem1;
    private LayoutControlItem layoutControlItem3;
    private LayoutControlItem layoutControlItem4;
    private EmptySpaceItem emptySpaceItem1;
    private EmptySpaceItem emptySpaceItem2;
    private EmptySpaceItem emptySpaceItem3;
    private GridColumn colFuel;
    private GridColumn colDisplayValue;
    private GridColumn colNCV;
    private GridColumn colUnit;
    private GridColumn colStationaryOrMobile;
    private GridColumn colTier;
}
