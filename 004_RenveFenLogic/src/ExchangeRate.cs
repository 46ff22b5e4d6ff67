using System;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using ERItem = RenveFen.Framework.Model.Entities.ERItem;

namespace RenveFen.Logic {
    /// <summary>
    /// When trying to convert fx amounts, one needs exchange amounts, along with knowing inversion rates.
    /// This abstraction makes it easier to convert rates.
    /// </summary>
    public class ExchangeRate {
        private static readonly LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ExchangeRate));


        private readonly ERItem erItem;
        private readonly bool swapRate;


        /// <summary>
        /// The default uses a blank rate item; if its rates are zero, every conversion with
        /// matching swap flags returns zero.
        /// </summary>
        public ExchangeRate() {
            erItem    = ERItem.Blank();
            swapRate  = false;
            IsHyperInflationary = false;
        }


        public ERItem ERItem {
            get {
                return erItem;
            }
        }


        public bool SwapRate {
            get {
                return swapRate;
            }
        }

        /// <summary>
        /// Determines if jurisdiction is hyperinflationary
        /// </summary>
        public bool IsHyperInflationary { get; set; }

        /// <summary>
        /// The Exchange rate Come into being from the associated the ERItem
        /// </summary>
        /// <param name="swapRate">the swap flag on this rate</param>
        /// <param name="isHyperInflationary">Hyper inflationary rate</param>
        public ExchangeRate(ERItem erItem, bool swapRate, bool isHyperInflationary = false) {
            this.erItem = erItem;
            this.swapRate = swapRate;
            IsHyperInflationary = isHyperInflationary;
        }


        /// <summary>
        /// Convert value (in local currency)
        /// => to:          AtOpeningRate (fx currency)
        /// => use rule:    localFCAmt => localAmt / OpeningRate
        /// => inverts to:  localAmt => axOpeningFCAmt * OpeningRate
        /// => axOpeningAmt:      value
        /// Convert value (in non-local currency)
        /// => to:          AtOpeningRate (in local currency)
        /// => use rule:    fcLocalFCAmt => fcLocalAmt / OpeningRate
        /// => inverts to:  fcLocalAmt => axOpeningFCAmt * OpeningRate
        /// => axOpeningAmt:      value
        /// </summary>        
        public decimal AtOpeningRate(decimal value) {
            // When the rate's own swap flag differs from the requested one, the stored rate is
            // already in the needed direction and multiplies; otherwise it divides. Example: rate
            // 2, value 10 gives 20 when the flags differ and 5 when they match.
            if (erItem.SwapOpening != swapRate) {
                return value * erItem.OpeningRate;
            } else {
                // A zero rate yields zero instead of throwing DivideByZeroException, so a missing
                // rate silently produces a zero amount.
                return erItem.OpeningRate == decimal.Zero ? decimal.Zero : value / erItem.OpeningRate;
            }
        }


        /// <summary>
        /// Convert value (in local currency)
        /// => to:          AtAverageRate (fx currency)
        /// => use rule:    localTaxAmt => localExternalAmt / AverageRate
        /// => inverts to:  localTaxAmt => localExternalAmt * AverageRate
        /// => axOpeningAmt:      value
        /// Convert value (in non-local currency)
        /// => to:          AtAverageRate (in local currency)
        /// => use rule:    fcLocalTaxAmt => fcLocalExternalAmt / AverageRate
        /// => inverts to:  fcLocalTaxAmt => fcLocalExternalAmt * AverageRate
        /// => axOpeningAmt:      value
        /// </summary>
        public decimal AtAverageRate(decimal value) {
            // Hyperinflationary jurisdictions use the closing rate and closing swap flag in place
            // of the average rate, so this then returns the same result as AtClosingRate.
            if (!IsHyperInflationary) {
                if (erItem.SwapAverage != swapRate) {
                    return value * erItem.AverageRate;
                } else {
                    return erItem.AverageRate == decimal.Zero ? decimal.Zero : value / erItem.AverageRate;
                }
            } else {
                if (erItem.SwapClosing != swapRate) {
                    return value * erItem.ClosingRate;
                } else {
                    return erItem.ClosingRate == decimal.Zero ? decimal.Zero : value / erItem.ClosingRate;
                }
            }
        }


        /// <summary>
        /// Convert value (in local currency)
        /// => to:          AtClosingRate (fx currency)
        /// => use rule:    localFCTaxAmt => localTaxAmt / ClosingRate
        /// => inverts to:  localTaxAmt => localFCTaxAmt * ClosingRate
        /// => axOpeningAmt:      value
        /// Convert value (in non-local currency)
        /// => to:          AtClosingRate (in local currency)
        /// => use rule:    fcLocalFCTaxAmt => fcLocalTaxAmt / ClosingRate
        /// => inverts to:  fcLocalTaxAmt => fcLocalFCTaxAmt * ClosingRate
        /// => axOpeningAmt:      value
        /// </summary>
        public decimal AtClosingRate(decimal value) {
            // Same rule as the opening conversion: flags differing means multiply, matching means
            // divide, and a zero rate returns zero.
            if (erItem.SwapClosing != swapRate) {
                return value * erItem.ClosingRate;
            } else {
                return erItem.ClosingRate == decimal.Zero ? decimal.Zero : value / erItem.ClosingRate;
            }
        }
    }
}
