/*
 * Holds the SQL Server query text that the DatabaseSelector class uses to read rows. The queries
 * are private constants, so only code in DatabaseSelector's partial declarations can run them.
 * Placeholders are named @p0, @p1 and @p2 in the order the values are meant to be passed. Some
 * queries use @p0 twice, so one value fills both slots: the sender-or-recipient task query and the
 * currency-pair exchange-rate queries do this. Most tables get a small set of queries: fetch one
 * row by ID, list rows under a parent key, list every row, or use TOP 1 with ORDER BY to take the
 * first or latest row. tbl_MergedReport serves two row shapes: worksheet rows have WorksheetRow
 * set and Version NULL, and trial balances are the reverse. Keeping those NULL tests in each such
 * query is what stops one shape leaking into the other.
 */
namespace RenveFen.Framework.Model {
    public static partial class DatabaseSelector { 
		#region Select One
		// ExcelMeta
		private const string EXCELMETA_SELECT = 
			@"SELECT * FROM dbo.tbl_ExcelMeta WHERE ExcelMetaID = @p0";	
		// ExcelMeta
		private const string EXCELMETAS_SELECT_BY_CALCTYPE_CALCID =
			@"SELECT * FROM dbo.tbl_ExcelMeta WHERE CalculationType = @p0 AND CalculationID = @p1;";

		// CTLOBItem
		private const string CTLOBITEM_SELECT = 
			@"SELECT * FROM dbo.tbl_CTLOBItem WHERE CTLOBItemID = @p0";	

		// CTLOBHeader
		private const string CTLOBITEMS_SELECT_BY_CTLOBHEADER =
			@"SELECT * FROM dbo.tbl_CTLOBItem WHERE CTLOBHeaderID = @p0";	
		
		// CTLOBHeader
		private const string CTLOBITEMS_CLOSING_BALANCE_SELECT_BY_CTLOBHEADER =
			@"SELECT SUM(Value) FROM dbo.tbl_CTLOBItem WHERE CTLOBHeaderID = @p0";	
		
		// CTLOBHeader
		private const string CTLOBHEADERS_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_CTLOBHeader";

		// CTLOBHeader
		private const string CTLOBHEADER_SELECT = 
			@"SELECT * FROM dbo.tbl_CTLOBHeader WHERE CTLOBHeaderID = @p0";															// p0
		
		// CTLOBHeader
		private const string CTLOBHEADER_SELECT_BY_COMPANY = 
			@"SELECT * FROM dbo.tbl_CTLOBHeader WHERE CompanyID = @p0";	

		// CTLItem
		private const string CTLITEM_SELECT = 
			@"SELECT * FROM dbo.tbl_CTLItem WHERE CTLItemID = @p0";	

		// CTLItem
		private const string CTLITEMS_SELECT_BY_CTLHEADER =
			@"SELECT * FROM dbo.tbl_CTLItem WHERE CTLHeaderID = @p0";	
		
		// CTLHeader
		private const string CTLITEMS_CLOSING_BALANCE_SELECT_BY_CTLHEADER =
			@"SELECT SUM(Value) FROM dbo.tbl_CTLItem WHERE CTLHeaderID = @p0";	
		
		// ProvRTCGlobalValue
		private const string PROVRTCGLOBALVALUE_SELECT = 
			@"SELECT * FROM dbo.tbl_ProvRTCGlobalValue WHERE ProvRTCGlobalValueID = @p0";	

		// ProvRTCGlobalValue
		private const string PROVRTCGLOBALVALUES_SELECT_BY_PROVHEADER =
			@"SELECT * FROM dbo.tbl_ProvRTCGlobalValue WHERE ProvHeaderID = @p0";

		// ProvRTCGlobalValue
		private const string PROVRTCGLOBALVALUE_SELECT_BY_PROVHEADER_PROVESTIMATIONTYPE =
			@"SELECT * FROM dbo.tbl_ProvRTCGlobalValue WHERE ProvHeaderID = @p0 AND ProvEstimationTypeID = @p1";

		// ProvHeaderValue
		private const string PROVHEADERVALUE_SELECT = 
			@"SELECT * FROM dbo.tbl_ProvHeaderValue WHERE ProvHeaderValueID = @p0";	

		private const string PROVHEADERVALUES_SELECT_BY_PROVHEADER =
			@"SELECT * FROM dbo.tbl_ProvHeaderValue WHERE ProvHeaderID = @p0";	
		
		private const string PROVHEADERVALUE_SELECT_BY_PROVHEADER_PROVESTIMATIONTYPE =
			@"SELECT * FROM dbo.tbl_ProvHeaderValue WHERE ProvHeaderID = @p0 AND ProvEstimationTypeID = @p1";	
		
		// ProvHeaderColValue
		private const string PROVHEADERCOLVALUE_SELECT = 
			@"SELECT * FROM dbo.tbl_ProvHeaderColValue WHERE ProvHeaderColValueID = @p0";	

		/// <summary>
		/// Lists ProvHeaderColValue rows keyed on the column they belong to (ProvHeaderColID), not
		/// on a provisional header. To gather every column value for a header, a caller first needs
		/// that header's column IDs and then runs this query once per column. There is no ORDER BY,
		/// so the row order is not fixed.
		/// </summary>
		private const string PROVHEADERCOLVALUES_SELECT_BY_PROVHEADERCOL =
			@"SELECT * FROM dbo.tbl_ProvHeaderColValue WHERE ProvHeaderColID = @p0";	

		private const string PROVHEADERCOLVALUE_SELECT_BY_PROVHEADERCOL_PROVESTIMATIONTYPE =
			@"SELECT * FROM dbo.tbl_ProvHeaderColValue WHERE ProvHeaderColID = @p0 AND ProvEstimationTypeID = @p1";

		// RTLOBItem
		private const string RTLOBITEM_SELECT = 
			@"SELECT * FROM dbo.tbl_RTLOBItem WHERE RTLOBItemID = @p0";	

		// RTLOBItem
		private const string RTLOBITEMS_SELECT_BY_RTLOBHEADER =
			@"SELECT * FROM dbo.tbl_RTLOBItem WHERE RTLOBHeaderID = @p0";	
		
		// RTLOBHeader
		private const string RTLOBITEMS_CLOSING_BALANCE_SELECT_BY_RTLOBHEADER =
			@"SELECT SUM(Value) FROM dbo.tbl_RTLOBItem WHERE RTLOBHeaderID = @p0";	
		
		// RTLOBHeader
		private const string RTLOBHEADERS_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_RTLOBHeader";

		// RTLOBHeader
		private const string RTLOBHEADER_SELECT = 
			@"SELECT * FROM dbo.tbl_RTLOBHeader WHERE RTLOBHeaderID = @p0";															// p0
		
		// RTLOBHeader
		private const string RTLOBHEADER_SELECT_BY_COMPANY = 
			@"SELECT * FROM dbo.tbl_RTLOBHeader WHERE CompanyID = @p0;";	

		// WorksheetReport
		private const string WORKSHEETREPORT_SELECT = 
			@"SELECT * FROM dbo.tbl_MergedReport WHERE MergedReportID = @p0 AND WorksheetRow IS NOT NULL AND Version IS NULL";	

		// WorksheetReport
		private const string WORKSHEETREPORT_SELECT_BY_CALCTYPE_CALCID_WORKSHEETROW =
			@"SELECT * FROM dbo.tbl_MergedReport WHERE CalculationType = @p0 AND CalculationID = @p1 AND WorksheetRow = @p2 AND Version IS NULL";

		// WorksheetReport
		private const string WORKSHEETREPORTS_SELECT_BY_CALCTYPE_CALCID =
			@"SELECT * FROM dbo.tbl_MergedReport WHERE CalculationType = @p0 AND CalculationID = @p1 AND WorksheetRow IS NOT NULL AND Version IS NULL ORDER BY WorksheetRow";		

		// TrialBalance
		private const string TRIALBALANCE_SELECT = 
			@"SELECT * FROM dbo.tbl_MergedReport WHERE MergedReportID = @p0 AND WorksheetRow IS NULL AND Version IS NOT NULL";

		// TrialBalance
		private const string TRIALBALANCE_SELECT_BY_CALCTYPE_CALCID_VERSION =
			@"SELECT * FROM dbo.tbl_MergedReport WHERE CalculationType = @p0 AND CalculationID = @p1 AND Version = @p2 AND WorksheetRow IS NULL";
		
		// TrialBalance
		private const string TRIALBALANCES_SELECT_BY_CALCTYPE_CALCID =
			@"SELECT * FROM dbo.tbl_MergedReport WHERE CalculationType = @p0 AND CalculationID = @p1 AND WorksheetRow IS NULL AND Version IS NOT NULL ORDER BY Version";

		// TrialBalance
		private const string TRIALBALANCE_SELECT_LATEST_BY_CALCTYPE_CALCID =
			@"SELECT TOP 1 * FROM dbo.tbl_MergedReport WHERE CalculationType = @p0 AND CalculationID = @p1 AND WorksheetRow IS NULL AND Version IS NOT NULL ORDER BY Version DESC";			
		
		// TRRTCHeader
		private const string TRRTCHEADERS_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_TRRTCHeader";

		// TRRTCHeader
		private const string TRRTCHEADER_SELECT = 
			@"SELECT * FROM dbo.tbl_TRRTCHeader WHERE TRRTCHeaderID = @p0";															// p0
		
		// TRRTCHeader
		private const string TRRTCHEADER_SELECT_BY_TRYEAR = 
			@"SELECT * FROM dbo.tbl_TRRTCHeader WHERE TRYearID = @p0";															// p0
		
		// CalcReviewCommentItem
		private const string CALCREVIEWCOMMENTITEM_SELECT =
			@"SELECT * FROM dbo.tbl_CalcReviewCommentItem WHERE CalcReviewCommentItemID = @p0";

		// CalcReviewCommentItem
		private const string CALCREVIEWCOMMENTITEMS_SELECT_BY_CALCREVIEWCOMMENT =
			@"SELECT * FROM dbo.tbl_CalcReviewCommentItem WHERE CalcReviewCommentID = @p0 ORDER BY Sequence";	
		
		//CalcDocument
		private const string CALCDOCUMENT_SELECT = 
			@"SELECT * FROM dbo.tbl_CalcDocument WHERE CalcDocumentID = @p0";

		//CalcDocument
		private const string CALCDOCUMENTS_SELECT_BY_TAXPERIOD = 
			@"SELECT * FROM dbo.tbl_CalcDocument WHERE TaxPeriodID = @p0";

		//CalcDocument
		private const string CALCDOCUMENTS_SELECT_BY_TAXPERIOD_CALCTYPE = 
			@"SELECT * FROM dbo.tbl_CalcDocument WHERE TaxPeriodID = @p0 AND CalculationTypeID = @p1";

		//CBCNote
		private const string CBCNOTE_SELECT =
			@"SELECT * FROM dbo.tbl_CBCNote WHERE CBCNoteID = @p0";

		//CBCNote
		private const string CBCNOTE_SELECT_BY_TAXYEAR =
			@"SELECT * FROM dbo.tbl_CBCNote WHERE TaxYearID = @p0";

		// DDEnumeration: the base query ends in a WHERE clause, because SelectDDEnumerations extends it with "and".
		private const string DDEnumeration_SELECT_ALL =
			@"SELECT * FROM dbo.DD_Enumerations WHERE 1 = 1";

		// DDEnumeration
		private const string DDENUMERATION_SELECT =
			@"SELECT * FROM dbo.DD_Enumerations WHERE [CustomerName] = @p0 AND [Name] = @p1";

		//CBC
		private const string CBC_SELECT =
			@"SELECT * FROM dbo.tbl_CBC WHERE CBCID = @p0";

		//CBC
		private const string CBC_SELECT_BY_TAXPERIOD =
			@"SELECT * FROM dbo.tbl_CBC WHERE TaxPeriodID = @p0";		

		// CICRate
		private const string CICRATE_SELECT =
			@"SELECT * FROM dbo.tbl_CICRate WHERE CICRateID = @p0";

		// CICRate
		private const string CICRATES_SELECT_BY_TAXPERIOD =
			@"SELECT * FROM dbo.tbl_CICRate WHERE TaxPeriodID = @p0";

		// CICRate
		private const string CICRATES_SELECT_BY_CIC =
			@"SELECT * FROM dbo.tbl_CICRate WHERE CompanyIncomeCategoryID = @p0";

		// ProvRTCLineMode
		private const string PROVRTCLINEMODES_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_ProvRTCLineMode";
		// ProvRTCLineMode
		private const string PROVRTCLINEMODE_SELECT =
			@"SELECT * FROM dbo.tbl_ProvRTCLineMode WHERE ProvRTCLineModeID = @p0";
		// ProvRTCLineMode
		private const string PROVRTCLINEMODES_SELECT_BY_PROVHEADER =
			@"SELECT * FROM dbo.tbl_ProvRTCLineMode WHERE ProvHeaderID = @p0";
		// ProvRTCLineMode
		private const string PROVRTCLINEMODES_SELECT_BY_PROVHEADER_PROVESTIMATIONTYPE =
			@"SELECT * FROM dbo.tbl_ProvRTCLineMode WHERE ProvHeaderID = @p0 AND ProvEstimationTypeID = @p1";
		// ProvRTCLineMode
		private const string PROVRTCLINEMODES_SELECT_BY_CALCGROUP =
			@"SELECT * FROM dbo.tbl_ProvRTCLineMode WHERE CalculationGroupID = @p0";
		// ProvRTCLineMode
		private const string PROVRTCLINEMODES_SELECT_BY_CALCITEM =
			@"SELECT * FROM dbo.tbl_ProvRTCLineMode WHERE CalculationItemID IS NOT NULL AND CalculationItemID = @p0";

		// RTLItem
		private const string RTLITEM_SELECT =
			@"SELECT * FROM dbo.tbl_RTLItem WHERE RTLItemID = @p0";
		// RTLItem
		private const string RTLITEMS_SELECT_BY_RTLHEADER =
			@"SELECT * FROM dbo.tbl_RTLItem WHERE RTLHeaderID = @p0";
		// RTLItem
		private const string RTLITEMS_CLOSING_BALANCE_SELECT_BY_RTLHEADER =
			@"SELECT SUM(Value) FROM dbo.tbl_RTLItem WHERE RTLHeaderID = @p0";	

		// MergedReportClassifier
		private const string MERGEDREPORTCLASSIFIER_SELECT =
			@"SELECT * FROM dbo.tbl_MergedReportClassifier WHERE MergedReportClassifierID = @p0";	
		// MergedReportClassifier
		private const string MERGEDREPORTCLASSIFIERS_SELECT_BY_MERGEDREPORT =
			@"SELECT * FROM dbo.tbl_MergedReportClassifier WHERE MergedReportID = @p0";	
		
		// TRReviewCommentItem
		private const string TRREVIEWCOMMENTITEM_SELECT =
			@"SELECT * FROM dbo.tbl_TRReviewCommentItem WHERE TRReviewCommentItemID = @p0";

		// TRReviewCommentItem
		private const string TRREVIEWCOMMENTITEMS_SELECT_BY_TRREVIEWCOMMENT =
			@"SELECT * FROM dbo.tbl_TRReviewCommentItem WHERE TRReviewCommentID = @p0 ORDER BY Sequence";	
		
		// TRDTCItem
		private const string TRDTCITEM_SELECT =
			@"SELECT * FROM dbo.tbl_TRDTCItem WHERE TRDTCItemID = @p0";

		// TRDTCItem
		private const string TRDTCITEM_SELECT_LINKED =
			@"SELECT * FROM dbo.tbl_TRDTCItem WHERE LinkedTRDTCItemID = @p0";	

		// TRDTCItem
		private const string TRDTCITEMS_SELECT_BY_TRYEAR =
			@"SELECT * FROM dbo.tbl_TRDTCItem WHERE TRYearID = @p0";

		// TRDTCMapping
		private const string TRDTCMAPPING_SELECT =
			@"SELECT * FROM dbo.tbl_TRDTCMapping WHERE TRDTCMappingID = @p0";

		// TRDTCMapping
		private const string TRDTCMAPPING_SELECT_BY_TRYEAR =
			@"SELECT * FROM dbo.tbl_TRDTCMapping WHERE TRYearID = @p0";
		
		// TRDTCMapping
		private const string TRDTCMAPPING_SELECT_BY_TRDTCITEM =
			@"SELECT * FROM dbo.tbl_TRDTCMapping WHERE TRDTCItemID = @p0";

		// TRDTCHistory
		private const string TRDTCHISTORY_SELECT =
			@"SELECT * FROM dbo.tbl_TRDTCHistory WHERE TRDTCHistoryID = @p0";

		// TRDTCHistory
		private const string TRDTCHISTORY_SELECT_BY_TRDTCITEM =
			@"SELECT * FROM dbo.tbl_TRDTCHistory WHERE TRDTCItemID = @p0 ORDER BY Sequence";
						
		// TRFixedRebate
		private const string TRFIXEDREBATE_SELECT =
			@"SELECT * FROM dbo.tbl_TRFixedRebate WHERE TRFixedRebateID = @p0";

		// TRFixedRebate
		private const string TRFIXEDREBATES_SELECT_BY_TRYEAR =
			@"SELECT * FROM dbo.tbl_TRFixedRebate WHERE TRYearID = @p0";
		
		// FixedRebate
		private const string FIXEDREBATE_SELECT =
			@"SELECT * FROM dbo.tbl_FixedRebate WHERE FixedRebateID = @p0";
		
		// FixedRebate
		private const string FIXEDREBATES_SELECT_BY_CALCHEADER =
			@"SELECT * FROM dbo.tbl_FixedRebate WHERE CalcHeaderID = @p0";
		
		// TRReviewComment
		private const string TRREVIEWCOMMENTS_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_TRReviewComment";

		// TRReviewComment
		private const string TRREVIEWCOMMENT_SELECT =
			@"SELECT * FROM dbo.tbl_TRReviewComment WHERE TRReviewCommentID = @p0";

		// TRReviewComment
		private const string TRREVIEWCOMMENT_SELECT_BY_TRYEAR =
			@"SELECT * FROM dbo.tbl_TRReviewComment WHERE TRYearID = @p0";

		// TRReviewComment
		private const string TRREVIEWCOMMENT_SELECT_BY_TRYEAR_CALCTYPE =
			@"SELECT * FROM dbo.tbl_TRReviewComment WHERE TRYearID = @p0 AND CalculationTypeID = @p1";

		//TRDocument
		private const string TRDOCUMENT_SELECT = 
			@"SELECT * FROM dbo.tbl_TRDocument WHERE TRDocumentID = @p0";

		//TRDocument
		private const string TRDOCUMENTS_SELECT_BY_TRYEAR = 
			@"SELECT * FROM dbo.tbl_TRDocument WHERE TRYearID = @p0";

		//TRDocument
		private const string TRDOCUMENTS_SELECT_BY_TRYEAR_CALCTYPE = 
			@"SELECT * FROM dbo.tbl_TRDocument WHERE TRYearID = @p0 AND CalculationTypeID = @p1";

		//TRDocumentItem
		private const string TRDOCUMENTITEM_SELECT = 
			@"SELECT * FROM dbo.tbl_TRDocumentItem WHERE TRDocumentItemID = @p0";

		//TRDocumentItem
		private const string TRDOCUMENTITEMS_SELECT_BY_TRYEAR_GROUP = 
			@"SELECT * FROM dbo.tbl_TRDocumentItem WHERE TRYearID = @p0 AND CalculationGroupID = @p1 AND CalculationItemID IS NULL";

		//TRDocumentItem
		private const string TRDOCUMENTITEMS_SELECT_BY_TRYEAR_GROUP_ITEM = 
			@"SELECT * FROM dbo.tbl_TRDocumentItem WHERE TRYearID = @p0 AND CalculationGroupID = @p1 AND CalculationItemID = @p2";

		//TRDocumentItem
		private const string TRDOCUMENTITEMS_SELECT_BY_TRYEAR = 
			@"SELECT * FROM dbo.tbl_TRDocumentItem WHERE TRYearID = @p0";

		//TRDocumentItem
		private const string TRDOCUMENTITEMS_SELECT_BY_TRYEAR_CALCTYPE = 
			@"SELECT * FROM dbo.tbl_TRDocumentItem WHERE TRYearID = @p0 AND CalculationTypeID = @p1";

		// MergedReport
		private const string MERGED_REPORT_SELECT =
			@"SELECT * FROM dbo.tbl_MergedReport WHERE MergedReportID = @p0";

		// MergedReport
		private const string MERGEDREPORTS_SELECT_ALL_BY_CALCTYPE_CALCID =
			@"SELECT * FROM dbo.tbl_MergedReport WHERE CalculationType = @p0 AND CalculationID = @p1";

		// ProvCTCLineMode
		private const string PROVCTCLINEMODES_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_ProvCTCLineMode";
		// ProvCTCLineMode
		private const string PROVCTCLINEMODE_SELECT =
			@"SELECT * FROM dbo.tbl_ProvCTCLineMode WHERE ProvCTCLineModeID = @p0";
		// ProvCTCLineMode
		private const string PROVCTCLINEMODES_SELECT_BY_PROVHEADER =
			@"SELECT * FROM dbo.tbl_ProvCTCLineMode WHERE ProvHeaderID = @p0";
		// ProvCTCLineMode
		private const string PROVCTCLINEMODES_SELECT_BY_PROVHEADER_PROVESTIMATIONTYPE =
			@"SELECT * FROM dbo.tbl_ProvCTCLineMode WHERE ProvHeaderID = @p0 AND ProvEstimationTypeID = @p1";
		// ProvCTCLineMode
		private const string PROVCTCLINEMODES_SELECT_BY_CALCGROUP =
			@"SELECT * FROM dbo.tbl_ProvCTCLineMode WHERE CalculationGroupID = @p0";
		// ProvCTCLineMode
		private const string PROVCTCLINEMODES_SELECT_BY_CALCITEM =
			@"SELECT * FROM dbo.tbl_ProvCTCLineMode WHERE CalculationItemID IS NOT NULL AND CalculationItemID = @p0";

		// ProvCTCItem
		private const string PROVCTCITEMS_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_ProvCTCItem";
		// ProvCTCItem
		private const string PROVCTCITEM_SELECT =
			@"SELECT * FROM dbo.tbl_ProvCTCItem WHERE ProvCTCItemID = @p0";
		// ProvCTCItem
		private const string PROVCTCITEMS_SELECT_BY_PROVHEADER =
			@"SELECT * FROM dbo.tbl_ProvCTCItem WHERE ProvHeaderID = @p0";
		// ProvCTCItem
		private const string PROVCTCITEMS_SELECT_BY_PROVHEADER_PROVESTIMATIONTYPE =
			@"SELECT * FROM dbo.tbl_ProvCTCItem WHERE ProvHeaderID = @p0 AND ProvEstimationTypeID = @p1";
		// ProvCTCItem
		private const string PROVCTCITEMS_SELECT_BY_CALCGROUP =
			@"SELECT * FROM dbo.tbl_ProvCTCItem WHERE CalculationGroupID = @p0";
		// ProvCTCItem
		private const string PROVCTCITEMS_SELECT_BY_CALCITEM =
			@"SELECT * FROM dbo.tbl_ProvCTCItem WHERE CalculationItemID IS NOT NULL AND CalculationItemID = @p0";

		// ProvHeaderCol
		private const string PROVHEADERCOL_SELECT =
			@"SELECT * FROM dbo.tbl_ProvHeaderCol WHERE ProvHeaderColID = @p0";
		// ProvHeaderCol
		private const string PROVHEADERCOLS_SELECT_BY_PROVHEADER =
			@"SELECT * FROM dbo.tbl_ProvHeaderCol WHERE ProvHeaderID = @p0";

		// MineType
		private const string MINETYPES_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_MineType ORDER BY MineTypeID";
		
		// MineType
		private const string MINETYPE_SELECT = 
			@"SELECT * FROM dbo.tbl_MineType WHERE MineTypeID = @p0";															// p0

		// ProvEstimationType
		private const string PROVESTIMATIONTYPES_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_ProvEstimationType";
		
		// ProvEstimationType
		private const string PROVESTIMATIONTYPE_SELECT = 
			@"SELECT * FROM dbo.tbl_ProvEstimationType WHERE ProvEstimationTypeID = @p0";															// p0

		// ProvHeader
		private const string PROVHEADERS_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_ProvHeader";

		// ProvHeader
		private const string PROVHEADER_SELECT = 
			@"SELECT * FROM dbo.tbl_ProvHeader WHERE ProvHeaderID = @p0";															// p0

		// ProvHeader
		private const string PROVHEADER_SELECT_LATEST_BY_PROVTAXPERIOD = 
			@"SELECT TOP 1 * FROM dbo.tbl_ProvHeader WHERE ProvTaxPeriodID = @p0 ORDER BY Sequence DESC";														// p0
		
		// ProvHeader
		private const string PROVHEADERS_SELECT_BY_PROVTAXPERIOD = 
			@"SELECT * FROM dbo.tbl_ProvHeader WHERE ProvTaxPeriodID = @p0 ORDER BY Sequence DESC";														// p0

		// ProvTaxYear
		private const string PROVTAXYEAR_SELECT = 
			@"SELECT * FROM dbo.tbl_ProvTaxYear WHERE ProvTaxYearID = @p0";															// p0

		// ProvTaxYear
		private const string PROVTAXYEARS_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_ProvTaxYear";
		
		// ProvTaxYear
		private const string PROVTAXYEARS_SELECT_BY_COMPANY = 
			@"SELECT * FROM dbo.tbl_ProvTaxYear WHERE CompanyID = @p0";															// p0

		// ProvTaxPeriod
		private const string PROVTAXPERIODS_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_ProvTaxPeriod";

		// ProvTaxPeriod
		private const string PROVTAXPERIOD_SELECT = 
			@"SELECT * FROM dbo.tbl_ProvTaxPeriod WHERE ProvTaxPeriodID = @p0";															// p0

		// ProvTaxPeriod
		private const string PROVTAXPERIODS_SELECT_BY_PROVTAXYEAR = 
			@"SELECT * FROM dbo.tbl_ProvTaxPeriod WHERE ProvTaxYearID = @p0";															// p0

		// TRYear
		private const string TRYEAR_SELECT = 
			@"SELECT * FROM dbo.tbl_TRYear WHERE TRYearID = @p0";															// p0

		// TRYear
		private const string TRYEARS_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_TRYear";
		
		// TRYear
		private const string TRYEARS_SELECT_BY_COMPANY = 
			@"SELECT * FROM dbo.tbl_TRYear WHERE CompanyID = @p0 ORDER BY StartDate";															// p0

		// TRYear
		private const string TRYEAR_SELECT_PREVIOUS_BY_COMPANY_ENDDATE = 
			@"SELECT TOP 1 * FROM dbo.tbl_TRYear WHERE CompanyID = @p0 AND EndDate < @p1 ORDER BY EndDate DESC";														// p0

		// TRJournalItem
		private const string TRJOURNALITEM_SELECT = 
			@"SELECT * FROM dbo.tbl_TRJournalItem WHERE TRJournalItemID = @p0";															// p0

		// TRJournalItem
		private const string TRJOURNALITEMS_SELECT_BY_TRYEAR = 
			@"SELECT * FROM dbo.tbl_TRJournalItem WHERE TRYearID = @p0";															// p0

		// TRJournalItem
		private const string TRJOURNALITEM_SELECT_BY_TRYEAR_COMPANYJOURNAL = 
			@"SELECT * FROM dbo.tbl_TRJournalItem WHERE TRYearID = @p0 AND CompanyJournalID = @p1";															// p0

		// TRJournalItem
		private const string TRJOURNALITEMS_SELECT_NON_FC_BY_TRYEAR = 
			@"SELECT * FROM dbo.tbl_TRJournalItem WHERE TRYearID = @p0 AND IsForeignCurrency = 0";															// p0

		private const string TRJOURNALITEMS_SELECT_BY_TRYEAR_CALCITEM =
			@"SELECT DISTINCT * FROM   dbo.tbl_TRJournalItem WHERE  IsForeignCurrency = 0 AND  TRYearID = @p0 AND  CalculationItemID = @p1 ORDER BY DateCreated DESC";
		
		// ClassifierTree
		private const string CLASSIFIERTREE_SELECT =
			@"SELECT * FROM dbo.tbl_ClassifierTree WHERE ClassifierTreeID = @p0";

		// ClassifierTree
		private const string CLASSIFIERTREES_SELECT_BY_TEMPLATE =
			@"SELECT * FROM dbo.tbl_ClassifierTree WHERE ClassifierTemplateID = @p0 ORDER BY ParentClassifierTreeID, ClassifierID";
		
		// Classifier
		private const string CLASSIFIERS_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_Classifier ORDER BY ClassifierName";

		// Classifier
		private const string CLASSIFIER_SELECT = 
			@"SELECT * FROM dbo.tbl_Classifier WHERE ClassifierID = @p0";															// p0

		// CompanyBusinessActivity
		private const string COMPANYBUSINESSACTIVITIES_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_CompanyBusinessActivity";

		// CompanyBusinessActivity
		private const string COMPANYBUSINESSACTIVITY_SELECT = 
			@"SELECT * FROM dbo.tbl_CompanyBusinessActivity WHERE CompanyBusinessActivityID = @p0";															// p0
		
		// CompanyBusinessActivity
		private const string COMPANYBUSINESSACTIVITIES_SELECT_BY_COMPANY = 
			@"SELECT * FROM dbo.tbl_CompanyBusinessActivity WHERE CompanyID = @p0";

		// BusinessActivity
		private const string BUSINESSACTIVITIES_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_BusinessActivity ORDER BY ActivityName";

		// BusinessActivity
		private const string BUSINESSACTIVITY_SELECT = 
			@"SELECT * FROM dbo.tbl_BusinessActivity WHERE BusinessActivityID = @p0";															// p0

		// CountryCode
		private const string COUNTRYCODE_SELECT = 
			@"SELECT * FROM dbo.tbl_CountryCode WHERE CountryCodeID = @p0";															// p0

		// CountryCode
		private const string COUNTRYCODE_SELECT_BY_THREELETTERCODE = 
			@"SELECT * FROM dbo.tbl_CountryCode WHERE ThreeLetterCode = @p0";															// p0
		
		// ClassifierTemplate
		private const string CLASSIFIERTEMPLATES_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_ClassifierTemplate ORDER BY TemplateName";

		// ClassifierTemplate
		private const string CLASSIFIERTEMPLATE_SELECT = 
			@"SELECT * FROM dbo.tbl_ClassifierTemplate WHERE ClassifierTemplateID = @p0";															// p0

		// ClassifierTemplate
		private const string CLASSIFIERTEMPLATE_SELECT_BY_NAME = 
			@"SELECT * FROM dbo.tbl_ClassifierTemplate WHERE TemplateName = @p0";															// p0

		// TaskArchive
		private const string TASKARCHIVE_SELECT_BY_TASK_USER =
			@"SELECT * FROM dbo.tbl_TaskArchive WHERE TaskHeaderID = @p0 AND UserID = @p1";		// p0, 	p1

		// TaskHeader
		private const string TASKHEADER_SELECT =
			@"SELECT * FROM dbo.tbl_TaskHeader WHERE TaskHeaderID = @p0";		// p0

		// TaskHeader
		private const string TASKHEADERS_SELECT_SYSTEM_GENERATED =
			@"SELECT * FROM dbo.tbl_TaskHeader WHERE SenderID IS NULL";		

		// TaskHeader
		private const string TASKHEADERS_SELECT_BY_SENDER_USER =
			@"SELECT * FROM dbo.tbl_TaskHeader WHERE SenderID IS NOT NULL AND SenderID = @p0";		

		// TaskHeader
		private const string TASKHEADERS_SELECT_BY_RECIPIENT_USER =
			@"SELECT * FROM dbo.tbl_TaskHeader WHERE RecipientID = @p0";		

		// TaskHeader
		private const string TASKHEADERS_SELECT_BY_SENDER_RECIPIENT_USER =
			@"SELECT DISTINCT * FROM dbo.tbl_TaskHeader WHERE SenderID IS NOT NULL AND (SenderID = @p0 OR RecipientID = @p0)";		
		
		// TaskHeader
		private const string TASKHEADERS_SELECT_NOT_DONE_SUBMITTED_FOR_REVIEW =
			@"SELECT * FROM dbo.tbl_TaskHeader WHERE TaskType = 'SFR' AND IsDone = 0";
		
		// TaskHeader
		private const string TASKHEADERS_SELECT_ACCRUAL_NOT_DONE_SUBMITTED_FOR_REVIEW_BY_HEADER =
			@"SELECT * FROM dbo.tbl_TaskHeader WHERE TaskType = 'SFR' AND IsDone = 0 AND AssociatedHeaderID = @p0";				// p0

		// TaskHeader
		private const string TASKHEADERS_SELECT_ACCRUAL_NOT_DONE_SUBMITTED_FOR_REVIEW_OR_APPROVAL_BY_HEADER =
			@"SELECT * FROM dbo.tbl_TaskHeader WHERE (TaskType = 'SFR' OR TaskType = 'SFA') AND IsDone = 0 AND AssociatedHeaderID = @p0";				// p0

		// TaskHeader
		private const string TASKHEADERS_SELECT_ACCRUAL_NOT_DONE_SUBMITTED_FOR_APPROVAL_BY_HEADER =
			@"SELECT * FROM dbo.tbl_TaskHeader WHERE TaskType = 'SFA' AND IsDone = 0 AND AssociatedHeaderID = @p0";				// p0
		
		// TaskHeader
		private const string TASKHEADERS_SELECT_PROVISIONAL_NOT_DONE_SUBMITTED_FOR_REVIEW_BY_HEADER =
			@"SELECT * FROM dbo.tbl_TaskHeader WHERE TaskType = 'SFR' AND IsDone = 0 AND AssociatedHeaderID = @p0 AND LEFT(AssociatedCalculation, 13) = 'Provisional: '";				// p0

		// TaskHeader
		private const string TASKHEADERS_SELECT_TR_NOT_DONE_SUBMITTED_FOR_REVIEW_BY_HEADER =
			@"SELECT * FROM dbo.tbl_TaskHeader WHERE TaskType = 'SFR' AND IsDone = 0 AND AssociatedHeaderID = @p0 AND LEFT(AssociatedCalculation, 12) = 'Tax Return: '";				// p0

		// TaskMessage
		private const string TASKMESSAGE_SELECT =
			@"SELECT * FROM dbo.tbl_TaskMessage WHERE TaskMessageID = @p0";					// p0

		// TaskMessage
		private const string TASKMESSAGES_SELECT_BY_TASKHEADER = 
			@"SELECT * FROM dbo.tbl_TaskMessage WHERE TaskHeaderID = @p0";

		// UserSetting
		private const string USERSETTINGS_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_UserSetting";

		// UserSetting
		private const string USERSETTING_SELECT =
			@"SELECT * FROM dbo.tbl_UserSetting WHERE UserSettingID = @p0";													// p0
		
		// UserSetting
		private const string USERSETTING_SELECT_BY_USER =
			@"SELECT * FROM dbo.tbl_UserSetting WHERE UserID = @p0";	

		// CalculationState
		private const string CALCULATION_STATES_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_CalculationState";

		// CalculationState
		private const string CALCULATION_STATE_SELECT = 
			@"SELECT * FROM dbo.tbl_CalculationState WHERE CalculationStateID = @p0";															// p0

		// CalculationState
		private const string CALCULATION_STATE_SELECT_BY_NAME = 
			@"SELECT * FROM dbo.tbl_CalculationState WHERE StateName = @p0";															// p0

		// CompanyIncomeCategory
		private const string COMPANY_INCOME_CATEGORY_SELECT =
			@"SELECT * FROM dbo.tbl_CompanyIncomeCategory WHERE CompanyIncomeCategoryID = @p0";

		// CompanyIncomeCategory
		private const string COMPANY_INCOME_CATEGORY_SELECT_BY_COMPANY =
			@"SELECT DISTINCT * FROM dbo.tbl_CompanyIncomeCategory WHERE CompanyID = @p0 ORDER BY Sequence";

		// CompanyIncomeCategory
		private const string COMPANY_INCOME_CATEGORY_SELECT_BY_COMPANY_CODE_DESCRIPTION =
			@"SELECT * FROM dbo.tbl_CompanyIncomeCategory WHERE CompanyID = @p0 AND CategoryCode = @p1 AND CategoryDescription = @p2";

		// CTCItem
		private const string CTCITEM_SELECT =
			@"SELECT * FROM dbo.tbl_CTCItem WHERE CTCItemID = @p0";

		// CTCItem
		private const string CTCITEMS_SELECT_BY_CALCHEADER =
			@"SELECT * FROM dbo.tbl_CTCItem WHERE CalcHeaderID = @p0";
		// CTCItem
		private const string CTCITEM_SELECT_BY_CALCHEADER_GROUP =
			@"SELECT ct.* FROM   dbo.tbl_CTCItem AS ct,        dbo.tbl_CalculationGroup AS cg WHERE ct.CalculationGroupID = cg.CalculationGroupID   AND ct.CalculationItemID IS NULL   AND ct.CompanyIncomeCategoryID IS NULL   AND ct.CalcHeaderID = @p0   AND cg.GroupCode = @p1";

		// DDTHeader
		private const string DDTHEADER_SELECT =
			@"SELECT * FROM dbo.tbl_DDTHeader WHERE DDTHeaderID = @p0";

		// DDTHeader
		private const string DDTHEADER_SELECT_BY_COMPANY_TAXPERIOD =
			@"SELECT * FROM dbo.tbl_DDTHeader WHERE CompanyID = @p0 AND TaxPeriodID = @p1";

		// DDTHeader
		private const string DDTHEADER_SELECT_FIRST_BY_COMPANY =
			@"SELECT TOP 1 dh.* FROM   dbo.tbl_DDTHeader dh, dbo.tbl_TaxPeriod tp WHERE dh.CompanyID = @p0 AND tp.TaxPeriodID = dh.TaxPeriodID ORDER BY tp.StartDate";

		// DDTItem
		private const string DDTITEM_SELECT =
			@"SELECT * FROM dbo.tbl_DDTItem WHERE DDTItemID = @p0";

		// DDTItem
		private const string DDTITEM_SELECT_BY_DDTHEADER =
			@"SELECT * FROM dbo.tbl_DDTItem WHERE DDTHeaderID = @p0";

		// DDTMapping
		private const string DDTMAPPING_SELECT =
			@"SELECT * FROM dbo.tbl_DDTMapping WHERE DDTMappingID = @p0";

		// DDTMapping
		private const string DDTMAPPING_SELECT_BY_DDTHEADER =
			@"SELECT * FROM dbo.tbl_DDTMapping WHERE DDTHeaderID = @p0";

		// DDTMapping
		private const string DDTMAPPING_SELECT_BY_DDTITEM =
			@"SELECT * FROM dbo.tbl_DDTMapping WHERE DDTItemID = @p0";

		// DISBSHeader
		private const string DISBSHEADER_SELECT =
			@"SELECT * FROM dbo.tbl_DISBSHeader WHERE DISBSHeaderID = @p0";

		// DISBSHeader
		private const string DISBSHEADER_SELECT_BY_COMPANY_TAXPERIOD =
			@"SELECT * FROM dbo.tbl_DISBSHeader WHERE CompanyID = @p0 AND TaxPeriodID = @p1";

		// DISBSHeader
		private const string DISBSHEADER_SELECT_FIRST_BY_COMPANY =
			@"SELECT TOP 1 dh.* FROM   dbo.tbl_DISBSHeader dh, dbo.tbl_TaxPeriod tp WHERE dh.CompanyID = @p0 AND tp.TaxPeriodID = dh.TaxPeriodID ORDER BY tp.StartDate";

		// DISBSItem
		private const string DISBSITEM_SELECT =
			@"SELECT * FROM dbo.tbl_DISBSItem WHERE DISBSItemID = @p0";

		// DISBSItem
		private const string DISBSITEMS_SELECT_BY_DISBSHEADER =
			@"SELECT * FROM dbo.tbl_DISBSItem WHERE DISBSHeaderID = @p0";

		// DISBSMapping
		private const string DISBSMAPPING_SELECT =
			@"SELECT * FROM dbo.tbl_DISBSMapping WHERE DISBSMappingID = @p0";

		// DISBSMapping
		private const string DISBSMAPPINGS_SELECT_BY_DISBSHEADER =
			@"SELECT * FROM dbo.tbl_DISBSMapping WHERE DISBSHeaderID = @p0";

		// DISBSMapping
		private const string DISBSMAPPINGS_SELECT_BY_DISBSITEM =
			@"SELECT * FROM dbo.tbl_DISBSMapping WHERE DISBSItemID = @p0";

		// DISBSSplitMapping
		private const string DISBSSPLITMAPPING_SELECT =
			@"SELECT * FROM dbo.tbl_DISBSSplitMapping WHERE DISBSSplitMappingID = @p0";

		// DISBSSplitMapping
		private const string DISBSSPLITMAPPING_SELECT_BY_DISBSHEADER =
			@"SELECT * FROM dbo.tbl_DISBSSplitMapping WHERE DISBSHeaderID = @p0";		

		// DISBSSplitMappingItem
		private const string DISBSSPLITMAPPINGITEM_SELECT =
			@"SELECT * FROM dbo.tbl_DISBSSplitMappingItem WHERE DISBSSplitMappingItemID = @p0";

		// DISBSSplitMappingItem
		private const string DISBSSPLITMAPPINGITEM_SELECT_BY_DISBSHEADER =
			@"SELECT * FROM dbo.tbl_DISBSSplitMappingItem WHERE DISBSHeaderID = @p0";

		// DTCItem
		private const string DTCITEM_SELECT =
			@"SELECT * FROM dbo.tbl_DTCItem WHERE DTCItemID = @p0";

		// DTCItem
		private const string DTCITEM_SELECT_LINKED =
			@"SELECT * FROM dbo.tbl_DTCItem WHERE LinkedDTCItemID = @p0";

		// DTCItem
		private const string DTCITEMS_SELECT_BY_CALCHEADER =
			@"SELECT * FROM dbo.tbl_DTCItem WHERE CalcHeaderID = @p0";

		// DTCMapping
		private const string DTCMAPPING_SELECT =
			@"SELECT * FROM dbo.tbl_DTCMapping WHERE DTCMappingID = @p0";

		// DTCMapping
		private const string DTCMAPPING_SELECT_BY_CALCHEADER =
			@"SELECT * FROM dbo.tbl_DTCMapping WHERE CalcHeaderID = @p0";

		// DTCMapping
		private const string DTCMAPPING_SELECT_BY_DTCITEM =
			@"SELECT * FROM dbo.tbl_DTCMapping WHERE DTCItemID = @p0";
		
		// DTFCA
		private const string DTFCA_SELECT =
			@"SELECT * FROM dbo.tbl_DTFCA WHERE DTFCAID = @p0";

		// DTFCA
		private const string DTFCA_SELECT_BY_CALCHEADER =
			@"SELECT * FROM dbo.tbl_DTFCA WHERE CalcHeaderID = @p0";

		// DTCHistory
		private const string DTCHISTORY_SELECT =
			@"SELECT * FROM dbo.tbl_DTCHistory WHERE DTCHistoryID = @p0";

		// DTCHistory
		private const string DTCHISTORY_SELECT_BY_DTCITEM =
			@"SELECT * FROM dbo.tbl_DTCHistory WHERE DTCItemID = @p0 ORDER BY Sequence";
						
		// DTCOpeningBalance
		private const string DTCOPENINGBALANCE_SELECT =
			@"SELECT * FROM dbo.tbl_DTCOpeningBalance WHERE DTCOpeningBalanceID = @p0";

		// DTCOpeningBalance
		private const string DTCOPENINGBALANCES_SELECT_BY_TAXYEAR =
			@"SELECT * FROM dbo.tbl_DTCOpeningBalance WHERE TaxYearID = @p0";
		
		// GLRHeader
		private const string GLRHEADER_SELECT =
			@"SELECT * FROM dbo.tbl_GLRHeader WHERE GLRHeaderID = @p0";

		// GLRHeader
		private const string GLRHEADER_SELECT_BY_COMPANY_TAXPERIOD =
			@"SELECT * FROM dbo.tbl_GLRHeader WHERE CompanyID = @p0 AND TaxPeriodID = @p1";

		// GLRItem
		private const string GLRITEM_SELECT =
			@"SELECT * FROM dbo.tbl_GLRItem WHERE GLRItemID = @p0";

		// GLRItem
		private const string GLRITEMS_SELECT_BY_GLRHEADER =
			@"SELECT * FROM dbo.tbl_GLRItem WHERE GLRHeaderID = @p0 ORDER BY Sequence";

		// GLRJournal
		private const string GLRJOURNAL_SELECT =
			@"SELECT * FROM dbo.tbl_GLRJournal WHERE GLRJournalID = @p0";

		// GLRJournal
		private const string GLRJOURNALS_SELECT_BY_GLRHEADER =
			@"SELECT * FROM dbo.tbl_GLRJournal WHERE GLRHeaderID = @p0";

		// GLRMapping
		private const string GLRMAPPING_SELECT =
			@"SELECT * FROM dbo.tbl_GLRMapping WHERE GLRMappingID = @p0";

		// GLRMapping
		private const string GLRMAPPINGS_SELECT_BY_GLRHEADER =
			@"SELECT * FROM dbo.tbl_GLRMapping WHERE GLRHeaderID = @p0";

		// GLRMapping
		private const string GLRMAPPINGS_SELECT_BY_GLRITEM =
			@"SELECT * FROM dbo.tbl_GLRMapping WHERE GLRItemID = @p0";
		
		// IncomeCategory
		private const string INCOMECATEGORIES_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_IncomeCategory ORDER BY Sequence";

		// IncomeCategory
		private const string INCOMECATEGORY_SELECT =
			@"SELECT * FROM dbo.tbl_IncomeCategory WHERE IncomeCategoryID = @p0";

		// IncomeCategory
		private const string INCOMECATEGORIES_SELECT_BY_CODE =
			@"SELECT * FROM dbo.tbl_IncomeCategory WHERE CategoryCode = @p0 ORDER BY Sequence";

		// CTLHeader
		private const string CTLHEADERS_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_CTLHeader";
		
		// CTLHeader
		private const string CTLHEADER_SELECT =
			@"SELECT * FROM dbo.tbl_CTLHeader WHERE CTLHeaderID = @p0";

		// CTLHeader
		private const string CTLHEADER_SELECT_BY_TAXPERIOD =
			@"SELECT * FROM dbo.tbl_CTLHeader WHERE TaxPeriodID = @p0";

		// CTLHeader
		private const string CTLHEADERS_SELECT_BY_COMPANY =
			@"SELECT * FROM dbo.tbl_CTLHeader WHERE CompanyID = @p0";

		// CTLHeader
		private const string CTLHEADER_SELECT_FIRST_BY_COMPANY =
			@"SELECT TOP 1 ih.* FROM   dbo.tbl_CTLHeader ih, dbo.tbl_TaxPeriod tp WHERE ih.CompanyID = @p0 AND tp.TaxPeriodID = ih.TaxPeriodID ORDER BY tp.StartDate";
		
		// Workbook
		private const string WORKBOOK_SELECT_BY_CALCTYPE_CALCID =
			@"SELECT * FROM dbo.tbl_Workbook WHERE CalculationType = @p0 AND CalculationID = @p1";
		
		// WorksheetMapping
		private const string WORKSHEET_MAPPING_SELECT =
			@"SELECT * FROM dbo.tbl_WorksheetMapping WHERE WorksheetMappingID = @p0";

		// WorksheetMapping
		private const string WORKSHEET_MAPPING_SELECT_BY_CALCTYPE_CALCID_WORKSHEETROW =
			@"SELECT * FROM dbo.tbl_WorksheetMapping WHERE CalculationType = @p0 AND CalculationID = @p1 AND WorksheetRow = @p2;";

		// WorksheetMapping
		private const string WORKSHEET_MAPPINGS_SELECT_BY_CALCTYPE_CALCID =
			@"SELECT * FROM dbo.tbl_WorksheetMapping WHERE CalculationType = @p0 AND CalculationID = @p1 ORDER BY ItemType, ItemID";

		// Company
		private const string COMPANIES_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_Company ORDER BY CompanyName";

		// Company
		private const string COMPANY_SELECT = 
			@"SELECT * FROM dbo.tbl_Company WHERE CompanyID = @p0";		// p0

		// Company
		private const string COMPANY_SELECT_BY_COMPANYNAME = 
			@"SELECT * FROM dbo.tbl_Company WHERE CompanyName = @p0";		// p0

		// CompanyCurrency
		private const string COMPANYCURRENCIES_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_CompanyCurrency";

		// CompanyCurrency
		private const string COMPANYCURRENCY_SELECT =
			@"SELECT * FROM dbo.tbl_CompanyCurrency WHERE CompanyCurrencyID = @p0";

		// CompanyCurrency
		private const string COMPANYCURRENCIES_SELECT_BY_COMPANY =
			@"SELECT * FROM dbo.tbl_CompanyCurrency WHERE CompanyID = @p0 ORDER BY Sequence";

		// CompanyGroup
		private const string COMPANYGROUP_SELECT = 
			@"SELECT * FROM dbo.tbl_CompanyGroup WHERE CompanyGroupID = @p0";		// p0

		// CompanyGroup
		private const string COMPANYGROUPS_SELECT_BY_COMPANY = 
			@"SELECT * FROM dbo.tbl_CompanyGroup WHERE CompanyID = @p0";		// p0

		// CompanyGroup
		private const string COMPANYGROUPS_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_CompanyGroup";

		// Group
		private const string GROUPS_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_Group ORDER BY GroupName";

		// Group
		private const string GROUPS_SELECT_ALL_EXCEPT_CBC =
			@"SELECT * FROM dbo.tbl_Group WHERE IsCBCGroup = 0 ORDER BY GroupName";

		// Group
		private const string GROUP_SELECT = 
			@"SELECT * FROM dbo.tbl_Group WHERE GroupID = @p0";		// p0

		// Group
		private const string GROUP_SELECT_BY_NAME = 
			@"SELECT * FROM dbo.tbl_Group WHERE GroupName = @p0";		// p0

		// Group
		private const string GROUP_SELECT_FOR_CBC =
			@"SELECT * FROM dbo.tbl_Group WHERE IsCBCGroup = 1";

		// GroupCompanyOrder
		private const string GROUPCOMPANYORDERS_SELECT_BY_GROUP =
			@"SELECT * FROM dbo.tbl_GroupCompanyOrder WHERE GroupID = @p0 ORDER BY Sequence";		// p0

		//TaxPeriod
		private const string TAXPERIODS_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_TaxPeriod";

		//TaxPeriod
		private const string TAXPERIOD_SELECT =
			@"SELECT * FROM dbo.tbl_TaxPeriod WHERE TaxPeriodID = @p0";		// p0

		//TaxPeriod
		private const string TAXPERIOD_SELECT_FIRST_FOR_TAXYEAR =
			@"SELECT TOP 1 * FROM dbo.tbl_TaxPeriod WHERE TaxYearID = @p0 ORDER BY StartDate";		// p0

		//TaxPeriod
		private const string TAXPERIOD_SELECT_LAST_FOR_TAXYEAR =
			@"SELECT TOP 1 * FROM dbo.tbl_TaxPeriod WHERE TaxYearID = @p0 ORDER BY EndDate DESC";		// p0

		// TaxYear
		private const string TAXYEAR_SELECT_LAST_WITH_TAXPERIOD_FOR_COMPANY =
			@"SELECT TOP 1 ty.* FROM dbo.tbl_TaxYear ty WHERE ty.CompanyID = @p0   AND EXISTS (       SELECT 1 FROM dbo.tbl_TaxPeriod tp       WHERE tp.TaxYearID = ty.TaxYearID   ) ORDER BY ty.EndDate DESC";

		//TaxPeriod
		private const string TAXPERIODS_SELECT_BY_TAXYEAR = 
			@"SELECT * FROM dbo.tbl_TaxPeriod WHERE TaxYearID = @p0";		// p0

		//TaxYear
		private const string TAXYEAR_SELECT =
			@"SELECT * FROM dbo.tbl_TaxYear WHERE TaxYearID = @p0";		// p0

		//TaxYear
		private const string TAXYEARS_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_TaxYear";

		//TaxYear
		private const string TAXYEARS_SELECT_BY_COMPANY =
			@"SELECT * FROM dbo.tbl_TaxYear WHERE CompanyID = @p0 ORDER BY StartDate";		// p0
		
		//TaxYear
		private const string TAXYEARS_SELECT_ACTUAL_BY_COMPANY =
			@"SELECT * FROM dbo.tbl_TaxYear WHERE CompanyID = @p0 AND DisplayOnly = 0 ORDER BY StartDate";		// p0

		//TaxYear
		private const string TAXYEAR_SELECT_PREVIOUS_BY_COMPANY_ENDDATE =
			@"SELECT TOP 1 * FROM dbo.tbl_TaxYear WHERE CompanyID = @p0 AND EndDate < @p1 ORDER BY EndDate DESC";		// p0

		// CompanyJournal
		private const string COMPANYJOURNAL_SELECT = 
			@"SELECT * FROM dbo.tbl_CompanyJournal WHERE CompanyJournalID = @p0";		// p0

		// CompanyJournal
		private const string COMPANYJOURNALS_SELECT_BY_COMPANY =
		@"SELECT * FROM dbo.tbl_CompanyJournal WHERE CompanyID = @p0";		// p0

		// CompanyJournal
		private const string COMPANYJOURNAL_SELECT_FIRST_BY_COMPANY =
		@"SELECT TOP 1 * FROM dbo.tbl_CompanyJournal WHERE CompanyID = @p0 ORDER BY DateCreated";		// p0

		// CompanyJournal
		private const string COMPANYJOURNAL_SELECT_BY_COMPANY_CODE =
			@"SELECT DISTINCT * FROM dbo.tbl_CompanyJournal WHERE  CompanyID = @p0 AND  Code = @p1";

		// JournalTemplate
		private const string JOURNALTEMPLATES_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_JournalTemplate ORDER BY Code";

		// JournalTemplate
		private const string JOURNALTEMPLATE_SELECT = 
			@"SELECT * FROM dbo.tbl_JournalTemplate WHERE JournalTemplateID = @p0";		// p0

		//TaxJournalHeader
		private const string TAXJOURNALHEADER_SELECT =
			@"SELECT * FROM dbo.tbl_TaxJournalHeader WHERE TaxJournalHeaderID = @p0";		// p0

		//TaxJournalHeader
		private const string TAXJOURNALHEADER_SELECT_BY_CALCHEADER =
			@"SELECT * FROM dbo.tbl_TaxJournalHeader WHERE CalcHeaderID = @p0";		// p0

		//TaxJournalItem
		private const string TAXJOURNALITEM_SELECT =
			@"SELECT * FROM dbo.tbl_TaxJournalItem WHERE TaxJournalItemID = @p0";		// p0

		//TaxJournalItem
		private const string TAXJOURNALITEMS_SELECT_BY_JOURNALHEADER =
			@"SELECT * FROM dbo.tbl_TaxJournalItem WHERE TaxJournalHeaderID = @p0";		// p0

		//TaxJournalItem
		private const string TAXJOURNALITEM_SELECT_BY_JOURNALHEADER_COMPANYJOURNAL =
			@"SELECT * FROM dbo.tbl_TaxJournalItem WHERE TaxJournalHeaderID = @p0 AND CompanyJournalID = @p1";		// p0

		//TaxJournalItem
		private const string TAXJOURNALITEMS_SELECT_NON_FC_BY_JOURNALHEADER =
			@"SELECT * FROM dbo.tbl_TaxJournalItem WHERE TaxJournalHeaderID = @p0 AND IsForeignCurrency = 0";		// p0

		private const string TAXJOURNALITEMS_SELECT_BY_JOURNALHEADER_CALCGROUP =
			@"SELECT DISTINCT * FROM   dbo.tbl_TaxJournalItem WHERE  CalculationItemID IS NULL AND  IsForeignCurrency = 0 AND  TaxJournalHeaderID = @p0 AND  CalculationGroupID = @p1 ORDER BY TaxPeriodID DESC, DateCreated DESC";

		private const string TAXJOURNALITEMS_SELECT_BY_JOURNALHEADER_CALCITEM =
			@"SELECT DISTINCT * FROM   dbo.tbl_TaxJournalItem WHERE  CalculationGroupID IS NULL AND  IsForeignCurrency = 0 AND  TaxJournalHeaderID = @p0 AND  CalculationItemID = @p1 ORDER BY TaxPeriodID DESC, DateCreated DESC";

		//Currency
		private const string CURRENCIES_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_Currency ORDER BY CurrencyCode";

		//Currency
		private const string CURRENCIES_SELECT_ALL_REPORTING =
			@"SELECT * FROM dbo.tbl_Currency WHERE IsReportingCurrency = 1 ORDER BY CurrencyCode ";

		//Currency
		private const string CURRENCY_SELECT = 
			@"SELECT * FROM dbo.tbl_Currency WHERE CurrencyID = @p0";		// p0

		//Currency
		private const string CURRENCY_SELECT_BY_CURRENCYCODE =
			@"SELECT * FROM dbo.tbl_Currency WHERE CurrencyCode = @p0";		// p0

		//ERHeader
		private const string ERHEADER_SELECT =
			@"SELECT * FROM dbo.tbl_ERHeader WHERE ERHeaderID = @p0";		// p0

		//ERHeader
		private const string ERHEADERS_SELECT_BY_CURRENCY =
			@"SELECT * FROM dbo.tbl_ERHeader WHERE OriginCurrencyID = @p0 OR DestinationCurrencyID = @p0";		// p0

		//ERHeader
		private const string ERHEADER_SELECT_BY_CURRENCY_MAYBE_SWAPPED =
			@"SELECT * FROM dbo.tbl_ERHeader WHERE (OriginCurrencyID = @p0 AND DestinationCurrencyID = @p1) OR (OriginCurrencyID = @p1 AND DestinationCurrencyID = @p0)";		// p0

		//ERItem
		private const string ERITEM_SELECT =
			@"SELECT * FROM dbo.tbl_ERItem WHERE ERItemID = @p0";		// p0

		//ERItem
		private const string ERITEM_SELECT_BY_ERHEADER_STARTDATE_ENDDATE =
			@"SELECT * FROM dbo.tbl_ERItem WHERE ERHeaderID = @p0 AND StartDate = @p1 AND EndDate = @p2";		// p0

		//ERItem
		private const string ERITEMS_SELECT_BY_ERHEADER =
			@"SELECT * FROM dbo.tbl_ERItem WHERE ERHeaderID = @p0";		// p0
		
		// ReferenceCode
		private const string REFERENCECODES_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_ReferenceCode ORDER BY ReferenceTypeID, Code, Description";

		// ReferenceCode
		private const string REFERENCECODE_SELECT = 
			@"SELECT * FROM dbo.tbl_ReferenceCode WHERE ReferenceCodeID = @p0";															// p0

		// ReferenceType
		private const string REFERENCETYPES_SELECT_ALL = 
			@"SELECT * FROM dbo.tbl_ReferenceType ORDER BY Code, Description";

		// ReferenceType
		private const string REFERENCETYPE_SELECT = 
			@"SELECT * FROM dbo.tbl_ReferenceType WHERE ReferenceTypeID = @p0";															// p0

		//CalculationType
		private const string CALCULATIONTYPES_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_CalculationType";	
		
		//CalculationType
		private const string CALCULATIONTYPE_SELECT_BY_CODE =
			@"SELECT * FROM dbo.tbl_CalculationType WHERE Code = @p0";	

		//Version
		private const string VERSION_SELECT_ONLY = 
			@"SELECT * FROM dbo.tbl_Version WHERE VersionID = 1";
		
		//CalculationGroup
		private const string CALCULATIONGROUP_SELECT =
			@"SELECT * FROM dbo.tbl_CalculationGroup WHERE CalculationGroupID = @p0";	

		//CalculationGroup
		private const string CALCULATIONGROUPS_SELECT_BY_TEMPLATE =
			@"SELECT DISTINCT * FROM dbo.tbl_CalculationGroup WHERE CalculationTemplateID = @p0 AND ForTemplate = 1 ORDER BY Sequence";	

		//CalculationItem
		private const string CALCULATIONITEM_SELECT =
			@"SELECT * FROM dbo.tbl_CalculationItem WHERE CalculationItemID = @p0";	

		//CalculationItem
		private const string CALCULATIONITEM_SELECT_BY_GROUP =
			@"SELECT DISTINCT * FROM dbo.tbl_CalculationItem WHERE CalculationGroupID = @p0 ORDER BY Sequence";	

		//CalculationItem
		private const string CALCULATIONITEM_SELECT_BY_GROUP_FOR_TEMPLATE =
			@"SELECT DISTINCT * FROM dbo.tbl_CalculationItem WHERE CalculationGroupID = @p0 AND ForTemplate = 1 ORDER BY Sequence";	
		
		//CalculationTemplate
		private const string CALCULATIONTEMPLATES_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_CalculationTemplate";	

		//CalculationTemplate
		private const string CALCULATIONTEMPLATE_SELECT_BY_COMPANY_NAME = 
			@"SELECT * FROM dbo.tbl_CalculationTemplate WHERE CompanyID = @p0 AND TemplateName = @p1";	

		// CalculationTemplate
		private const string CALCULATIONTEMPLATE_SELECT_BY_COMPANY_NAME_CFC = 
			@"SELECT * FROM dbo.tbl_CalculationTemplate WHERE CompanyID = @p0 AND TemplateName = @p1 AND ControlledForeignCompanyId = @p2";	

		//CalculationTemplate
		private const string CALCULATIONTEMPLATES_SELECT_BY_COMPANY = 
			@"SELECT * FROM dbo.tbl_CalculationTemplate WHERE CompanyID = @p0 ORDER BY TemplateName";	

		//Template
		private const string TEMPLATES_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_Template";	

		//Template
		private const string TEMPLATE_SELECT_BY_TEMPLATENAME =
			@"SELECT * FROM dbo.tbl_Template WHERE TemplateName = @p0";	

		//TemplateGroup
		private const string TEMPLATEGROUPS_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_TemplateGroup";	

		//TemplateGroup
		private const string TEMPLATEGROUP_SELECT =
			@"SELECT * FROM dbo.tbl_TemplateGroup WHERE TemplateGroupID = @p0";	

		//TemplateGroup
		private const string TEMPLATEGROUPS_SELECT_BY_TEMPLATE =
			@"SELECT * FROM dbo.tbl_TemplateGroup WHERE TemplateID = @p0 ORDER BY Sequence";	

		//TemplateItem
		private const string TEMPLATEITEMS_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_TemplateItem";	

		//TemplateItem
		private const string TEMPLATEITEM_SELECT =
			@"SELECT * FROM dbo.tbl_TemplateItem WHERE TemplateItemID = @p0";	

		//TemplateItem
		private const string TEMPLATEITEMS_SELECT_BY_TEMPLATEGROUP =
			@"SELECT * FROM dbo.tbl_TemplateItem WHERE TemplateGroupID = @p0 ORDER BY Sequence";	

		//CompanyUserGroup
		private const string COMPANYUSERGROUPS_SELECT_ALL =
			@"SELECT cug.* FROM   dbo.tbl_CompanyUserGroup cug,        dbo.tbl_UserGroup ug WHERE  cug.UserGroupID = ug.UserGroupID ORDER BY ug.UserGroupName";

		//CompanyUserGroup
		private const string COMPANYUSERGROUP_SELECT =
			@"SELECT * FROM dbo.tbl_CompanyUserGroup WHERE CompanyUserGroupID = @p0";	
	
		//CompanyUserGroup
		private const string COMPANYUSERGROUPS_SELECT_BY_USERGROUP =
			@"SELECT * FROM dbo.tbl_CompanyUserGroup WHERE UserGroupID = @p0";	

		//Lock
		private const string LOCK_SELECT =
			@"SELECT * FROM dbo.tbl_Lock WHERE LockID = @p0";	

		//Lock
		private const string LOCK_SELECT_BY_CALCULATIONTYPE_ITEM =
			@"SELECT * FROM dbo.tbl_Lock WHERE CalculationType = @p0 AND ItemID = @p1";	
		
		//Lock
		private const string LOCKS_SELECT_BY_USER =
			@"SELECT * FROM dbo.tbl_Lock WHERE CreatedByUserID = @p0 ORDER BY DateModified DESC";	
	
		//LoginRef
		private const string LOGINREF_SELECT_BY_INSTANCE =
			@"SELECT * FROM dbo.tbl_LoginRef WHERE InstanceID = @p0 ORDER BY DateModified DESC";	
		
		//LoginRef
		private const string LOGINREF_SELECT_BY_USER =
			@"SELECT * FROM dbo.tbl_LoginRef WHERE UserID = @p0";	
		
		//User
		private const string USERS_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_User";	

		//User
		private const string USER_SELECT =
			@"SELECT * FROM dbo.tbl_User WHERE UserID = @p0";	

		//User
		private const string USER_SELECT_BY_USERNAME =
			@"SELECT * FROM dbo.tbl_User WHERE UserName = @p0";	

		/// <summary>
		/// Lists users whose Active flag is 1. Rows where Active is 0 or NULL are left out. The
		/// query has no parameters and no ORDER BY, so callers must not rely on the order of the
		/// returned users.
		/// </summary>
		private const string USERS_SELECT_ACTIVE =
			@"SELECT * FROM dbo.tbl_User WHERE Active = 1";

		//UserGroup
		private const string USERGROUPS_SELECT_ALL =
			@"SELECT * FROM dbo.tbl_UserGroup ORDER BY UserGroupName";	

		//UserGroup
		private const string USERGROUP_SELECT =
			@"SELECT * FROM dbo.tbl_UserGroup WHERE UserGroupID = @p0";	
	
		//UserUserGroup
		private const string USERUSERGROUPS_SELECT_ALL =
			@"SELECT uug.* FROM   dbo.tbl_UserUserGroup uug,        dbo.tbl_UserGroup ug WHERE  uug.UserGroupID = ug.UserGroupID ORDER BY ug.UserGroupName";

		//UserUserGroup
		private const string USERUSERGROUP_SELECT =
			@"SELECT * FROM dbo.tbl_UserUserGroup WHERE UserUserGroupID = @p0";	
	
		//UserUserGroup
		private const string USERUSERGROUPS_SELECT_BY_USERGROUP =
			@"SELECT * FROM dbo.tbl_UserUserGroup WHERE UserGroupID = @p0";	
		#endregion
	}
}
