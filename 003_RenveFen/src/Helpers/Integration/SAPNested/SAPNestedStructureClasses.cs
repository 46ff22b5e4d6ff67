/*
 * Holds plain data classes with only settable properties: an account list and a list of account
 * balances, each paired with a Return status record. There is no logic here; values are set by
 * whatever code builds or deserializes these objects, and property names keep their lower-case
 * underscore spelling.
 */
using System.Collections.Generic;

namespace RenveFen.Helpers.Integration.SAPNested
{
    public class SAPNestedStructureClasses
    {
        public class gl_account
        {
            public string comp_code { get; set; }
            public string gl_Account { get; set; }
            public string short_text { get; set; }
        }

        /// <summary>
        /// Status record shared by both result shapes: a type and code, message text, log numbers
        /// and four further message fields.
        /// </summary>
        public class Return
        {
            public string type { get; set; }
            public string code { get; set; }
            public string message { get; set; }
            public string log_no { get; set; }
            public string log_msg_no { get; set; }
            public string message_v1 { get; set; }
            public string message_v2 { get; set; }
            public string message_v3 { get; set; }
            public string message_v4 { get; set; }
        }

        public class AccountsList
        {
            /// <summary>
            /// The @ prefix lets the C# keyword return serve as the property name, which is return.
            /// </summary>
            public Return @return { get; set; }
            /// <summary>
            /// The list is null until the code filling this object sets it.
            /// </summary>
            public IList<gl_account> account_list { get; set; }
        }


        /// <summary>
        /// One account's figures for one fiscal year and period; amounts are decimal, so large
        /// balances keep their full precision.
        /// </summary>
        public class account_balance
        {
            public string comp_code { get; set; }
            public string gl_account { get; set; }
            public string fisc_year { get; set; }
            public string fis_period { get; set; }
            public decimal debits_per { get; set; }
            public decimal credit_per { get; set; }
            public decimal per_sales { get; set; }
            public decimal balance { get; set; }
            public string currency { get; set; }
            public string currency_iso { get; set; }
        }

        public class gl_account_balances
        {
            public decimal balance_carried_forward { get; set; }
            public Return @return { get; set; }
            /// <summary>
            /// Null until set, like account_list; nothing here creates the list.
            /// </summary>
            public IList<account_balance> account_balances { get; set; }
        }
    }
}
