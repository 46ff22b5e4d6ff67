/*
 * Holds the result of reading a licence: who it is issued to, its expiry date, per-feature counts
 * and any error message. It works out day counts and a warning text from the local date each time
 * they are read. The main constructor records a fixed error when the one-month grace period has
 * already lapsed. The error constructor zero-fills counts and leaves the expiry date at its
 * default, so it reads as long expired. The JSON constructor restores every field as stored.
 */
using Newtonsoft.Json;
using Standard.Licensing;
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Utilities;

namespace RenveFen.Logic.Licencing
{
    public class LicenceInfoDto
    {

        public LicenceInfoDto(string licencedTo, License licence, DateTime expiryDate, IEnumerable<LicenceCountDetail> licenceCounts)
        {
            this.licencedTo = licencedTo;
            ExpiryDate = expiryDate;
            LicenceCounts = licenceCounts;
            this.licence = licence;

            // Checked once, against the date at construction, so the error message stays fixed
            // while the warning properties keep tracking the clock.
            if (IsGraceExpired)
            {
                licenceErrorMessage = LicenceGraceExpiredMessage;
            }
        }

        public LicenceInfoDto(string licenceErrorMessage)
        {
            licencedTo = "Error reading licence";
            licence = null;

            // Gives one zeroed entry per count-based feature, so callers listing counts still see
            // every feature after a read failure.
            LicenceCounts = Enumeration.GetAll<LicencedFeatureBasedOnCount>()
               .Select(x => new LicenceCountDetail(x.DisplayName, 0, 0))
               .ToList()
               .AsReadOnly();

            this.licenceErrorMessage = licenceErrorMessage;
        }

        /// <summary>
        /// Takes the error message straight from the serialized data instead of recomputing it from
        /// the grace check.
        /// </summary>
        [JsonConstructor]
        LicenceInfoDto(string licencedTo, License licence, DateTime expiryDate, IEnumerable<LicenceCountDetail> licenceCounts, string licenceErrorMessage)
        {
            this.licencedTo = licencedTo;
            ExpiryDate = expiryDate;
            LicenceCounts = licenceCounts;
            this.licence = licence;
            this.licenceErrorMessage = licenceErrorMessage;
        }

        public string LicencedTo
        {
            get { return licencedTo; }
        }

        public DateTime ExpiryDate { get; }

        public DateTime GraceExpiryDate
        {
            get
            {
                DateTime dt = ExpiryDate;
                // AddMonths clamps to the month's last day, so an expiry of 31 January gives a
                // grace end of 28 or 29 February.
                return dt.AddMonths(1);
            }
        }

        public int LicenceDaysRemaining
        {
            get
            {
                DateTime dt = ExpiryDate;
                dt = dt.Date;
                // Adding a day counts the expiry day itself. For an expiry on 10 March, this gives
                // 1 on 10 March, 2 on 9 March and 0 on 11 March.
                TimeSpan remainder = dt.AddDays(1) - DateTime.Now.Date;
                return remainder.Days;
            }
        }

        private const string LicenceWarningTemplate = "The current licence {0} {1}";
        private const string LicenceGraceWarningTemplate = "The current licence has expired. The grace renewal expires at the end of {1}.";
        private const string LicenceGraceExpiredMessage = "The current licence has expired. You will be forced to update the licence if you login.";

        public string DaysRemainingFormatted(Func<int> daysRemainingFunc)
        {
            int days = daysRemainingFunc();
            // A result of 1 means the expiry date is today, and anything below 1 means it has
            // passed.
            if (days > 1)
            {
                return "expires at the end of";
            }
            if (days == 1)
            {
                return "expires today";
            }

            return "has expired";
        }


        public int GraceDaysRemaining
        {
            get
            {
                DateTime dt = GraceExpiryDate;
                dt = dt.Date;
                TimeSpan remainder = dt.AddDays(1) - DateTime.Now.Date;
                return remainder.Days;
            }
        }

        public string LicenceErrorMessage
        {
            get { return licenceErrorMessage; }
        }

        public string LicenceWarningMessage
        {
            get
            {
                // Warns only within the last 30 days, counting the expiry day.
                if (LicenceDaysRemaining > 0 && LicenceDaysRemaining <= 30)
                {
                    return string.Format(LicenceWarningTemplate,
                        DaysRemainingFormatted(() => LicenceDaysRemaining),
                        ExpiryDate.AddSeconds(-1).ToString("dd MMMM yyyy"));
                }

                // Applies once the licence day count reaches zero but grace days remain.
                if (LicenceDaysRemaining <= 0 && GraceDaysRemaining > 0)
                {
                    return string.Format(LicenceGraceWarningTemplate,
                       DaysRemainingFormatted(() => GraceDaysRemaining),
                       GraceExpiryDate.ToString("dd MMMM yyyy"));
                }

                if (GraceDaysRemaining < 0)
                {
                    return LicenceGraceExpiredMessage;
                }

                return null;
            }
        }

        public License Licence
        {
            get { return licence; }
        }

        public bool IsExpired
        {
            // Zero counts as expired, so the licence lapses the day after its expiry date.
            get { return LicenceDaysRemaining <= 0; }
        }

        public bool IsGraceExpired
        {
            get { return GraceDaysRemaining <= 0; }
        }

        public IEnumerable<LicenceCountDetail> LicenceCounts { get; }

        private readonly string licencedTo;
        private readonly string licenceErrorMessage;
        private readonly License licence;
    }
}
