/*
 * Models named parameters for a data source, a filter kind that adds an operator, and a holder for
 * the debit and credit legs of a journal entry. A filter parameter reuses the base name and value
 * and renders them as name, operator and value text.
 */
using System;

namespace RenveFen.Helpers.Integration
{
    public class DataSourceFilterParameter : DataSourceParameter
    {
        public string ID;

        private DataSourceFilterOperator _operator;

        public DataSourceFilterOperator Operator
        {
            get
            {
                return _operator;
            }
            set
            {
                _operator = value;
            }
        }

        public DataSourceFilterParameter(string name, DataSourceFilterOperator myoperator, string value)
            : base(name)
        {
            // Each instance gets a fresh GUID, so two filters with the same name, operator and
            // value still have different IDs.
            ID = Guid.NewGuid().ToString();
            this.Operator = myoperator;
            // Replaces the empty string that base(name) set.
            Value = value; 
        }

        public string GetUnformattedQueryString()
        {
            // Joins the parts with single spaces and adds Value as is, so Name "Amount" with Value
            // "10" gives "Amount", the operator's literal text, then "10".
            var resul =  Name + " " + Operator.GetLiteralStringOperator() + " " + Value;
            return resul;
        }
    }



    public class DataSourceParameter
    {
        private string _name;
        private string _value;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public DataSourceParameter(string name)
        {
            Name = name;
            // Starts as an empty string, not null.
            Value = "";
        }

        public DataSourceParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }


        /// <summary>
        /// Virtual so a subclass can change what is returned; the base returns Value unchanged.
        /// </summary>
        public virtual string GetValue()
        {
            var resul =  Value;
            return resul;
        }
    }

    public class DoubleLegJournalObject
    {
        private readonly JournalLeg _debit;
        private readonly JournalLeg _credit;

        /// <summary>
        /// Both legs are stored as given, with no null check, and cannot be replaced afterward.
        /// </summary>
        public DoubleLegJournalObject(JournalLeg debit, JournalLeg credit)
        {
            _debit = debit;
            _credit = credit;
        }

        public JournalLeg Debit
        {
            get
            {
                var resul = _debit;
                return resul;
            }
        }

        public JournalLeg Credit
        {
            get
            {
                var resul = _credit;
                return resul;
            }
        }
    }
}
