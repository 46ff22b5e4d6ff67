/*
 * Carries the inputs for creating a controlled foreign company record: a linked foreign company, a
 * name, an optional currency, parent company and entity ids, a parent type, an action with its
 * date, an ownership percentage and a qualification flag. Each property reads and writes its own
 * private field with no checks or conversion, so any value, including a null name, passes through
 * unchanged.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CFC
{
    /// <summary>
    /// The only constructor takes no arguments and every property is settable, so an instance is
    /// filled by assigning properties after construction, as a serializer or object initializer
    /// does.
    /// </summary>
    public class ControlledForeignCompanyCreateRequest
    {
        public int LinkedForeignCompanyId
        {
            get
            {
                return this.linkedForeignCompanyId;
            }
            set
            {
                this.linkedForeignCompanyId = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Nullable, unlike the other ids, so a request can leave the currency unset; it stays null
        /// unless assigned.
        /// </summary>
        public int? CurrencyId
        {
            get
            {
                return this.currencyId;
            }
            set
            {
                this.currencyId = value;
            }
        }

        public int ParentCompanyId
        {
            get
            {
                return this.parentCompanyId;
            }
            set
            {
                this.parentCompanyId = value;
            }
        }

        /// <summary>
        /// Reads as DateTime.MinValue if never set, because the backing field is a value type.
        /// </summary>
        public DateTime ActionDate
        {
            get
            {
                return this.actionDate;
            }
            set
            {
                this.actionDate = value;
            }
        }

        /// <summary>
        /// A plain int code, with no mapping or range check here.
        /// </summary>
        public int Action
        {
            get
            {
                return this.action;
            }
            set
            {
                this.action = value;
            }
        }

        /// <summary>
        /// Stored exactly as given; nothing here bounds it or fixes whether it is a fraction or a
        /// whole percentage.
        /// </summary>
        public decimal OwnershipPercentage
        {
            get
            {
                return this.ownershipPercentage;
            }
            set
            {
                this.ownershipPercentage = value;
            }
        }

        public bool CfcQualification
        {
            get
            {
                return this.cfcQualification;
            }
            set
            {
                this.cfcQualification = value;
            }
        }

        public int ParentEntityId
        {
            get
            {
                return this.parentEntityId;
            }
            set
            {
                this.parentEntityId = value;
            }
        }

        public CfcParent ParentType
        {
            get
            {
                return this.parentType;
            }
            set
            {
                this.parentType = value;
            }
        }

        /// <summary>
        /// Leaves every field at its default: zero ids and action, null name and currency, false
        /// qualification.
        /// </summary>
        public ControlledForeignCompanyCreateRequest()
        {
        }

        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(ControlledForeignCompanyCreateRequest));

        private int linkedForeignCompanyId;

        private string name;

        private int? currencyId;

        private int parentCompanyId;

        private DateTime actionDate;

        private int action;

        private decimal ownershipPercentage;

        private bool cfcQualification;

        private int parentEntityId;

        private CfcParent parentType;
    }
}
