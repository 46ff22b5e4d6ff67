using RenveFen.Data.Objects;
using System.ComponentModel.DataAnnotations;
using System;

namespace RenveFen.Data.DataIntegration
{
	/// <summary>
	///  屬性集合類別。
	/// </summary>
	public class JournalPushingDefinition
	{
		/// <summary>
		/// TaxPeriodID and TaxPeriod are stored separately and nothing here keeps them in step;
		/// setting one does not update the other.
		/// </summary>
		private int _id, _taxPeriodID;
		private TaxPeriod _taxPeriod;
		/// <summary>
		/// Left unset, LastEditDate is DateTime.MinValue rather than null, so "never edited" must
		/// be checked against that value.
		/// </summary>
		private DateTime _lastEditDate;
		private string _lastEditBy;
		/// <summary>
		/// New definitions start active, so a default-constructed instance is already enabled.
		/// </summary>
		private bool _active = true;
		private string _templateType;
		/// <summary>
		/// Settings is kept as an opaque string; this class neither parses nor validates it, and it
		/// may be null.
		/// </summary>
		private string _settings;

		#region Properties

		/// <summary>
		///  取得或設定識別碼。
		/// </summary>
		public int ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		} // ID

		/// <summary>
		///  取得或設定期別代號。
		/// </summary>
		public int TaxPeriodID
		{
			get
			{
				return _taxPeriodID;
			}
			set
			{
				_taxPeriodID = value;
			}
		} // TaxPeriodID

		/// <summary>
		///  取得或設定期別。
		/// </summary>
		public TaxPeriod TaxPeriod
		{
			get
			{
				return _taxPeriod;
			}
			set
			{
				_taxPeriod = value;
			}
		} // TaxPeriod

		/// <summary>
		/// 取得或設定最後編輯日期。
		/// </summary>
		public DateTime LastEditDate
		{
			get
			{
				return _lastEditDate;
			}
			set
			{
				_lastEditDate = value;
			}
		} // LastEditDate

		/// <summary>
		/// 取得或設定最後編輯人姓名。
		/// </summary>
		public string LastEditBy
		{
			get
			{
				return _lastEditBy;
			}
			set
			{
				_lastEditBy = value;
			}
		} // LastEditBy

		/// <summary>
		///  取得或設定「啟用」。
		/// </summary>
		public bool Active
		{
			get
			{
				return _active;
			}
			set
			{
				_active = value;
			}
		} // Active

		/// <summary>
		///  取得或設定「連動類型（匯出到試算表的欄位）」。
		/// </summary>
		public string TemplateType
		{
			get
			{
				return _templateType;
			}
			set
			{
				_templateType = value;
			}
		} // TemplateType

		/// <summary>
		///  取得或設定「連動設定」。
		/// </summary>
		public string Settings
		{
			get
			{
				return _settings;
			}
			set
			{
				_settings = value;
			}
		} // Settings

		#endregion // Properties
	} // JournalPushingDefinition
} // namespace RenveFen.Data.DataIntegration
