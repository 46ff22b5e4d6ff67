/*
 * Holds an income category in the shape a property editor shows. The IncomeCategory constructor
 * copies the ID, code, description and sequence into private fields, and the System.ComponentModel
 * attributes set how each one appears. ID and code are hidden and read-only, so only description
 * and sequence can be edited, both under Details.
 */
using System;
using System.ComponentModel;

using RenveFen.Data;
using RenveFen.Logic;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using Serilog;

namespace RenveFen.Helpers.PropertyEditor
{
    public class IncomeCategoryUI
    {
        /// <summary>
        /// Backing fields. Each property reads and writes its field directly, with no checks.
        /// </summary>
        private int _incomecategoryid;
        private string _categorycode;
        private string _categorydescription;
        private int _sequence;

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Income Category ID")]
        [Browsable(false)]
        [ReadOnly(true)]
        public int IncomeCategoryID 
        {
            get => _incomecategoryid;
            set => _incomecategoryid = value;
        }

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Code")]
        [Browsable(false)]
        [ReadOnly(true)]
        public String CategoryCode 
        {
            get => _categorycode;
            set => _categorycode = value;
        }

        [Description("This is a required field.")]
        [Category("Details")]
        [DisplayName("Description")]
        public String CategoryDescription 
        {
            get => _categorydescription;
            set => _categorydescription = value;
        }

		[Description("Sequence.")]
        [Category("Details")]
        [DefaultValue(0)]
        public int Sequence 
		{
            get => _sequence;
            set => _sequence = value;
        }

        public IncomeCategoryUI()
        {
            // Strings start empty rather than null, so a new instance has blank text.
            CategoryCode = String.Empty;
            CategoryDescription = String.Empty;
		}

		public IncomeCategoryUI(IncomeCategory incomeCategory)
        {
            CategoryCode = String.Empty;
            CategoryDescription = String.Empty;

            // The copied values replace the empty defaults set just above. Sequence is copied too,
            // so it takes the source's value instead of 0.
            IncomeCategoryID = incomeCategory.ID;
            CategoryCode = incomeCategory.Code;
            CategoryDescription = incomeCategory.Description;
			Sequence = incomeCategory.Sequence;
		}

        private static LoggerAdapter _logger = 
            LogManagerAdapter.GetLogger(typeof(IncomeCategoryUI));

    }
}
