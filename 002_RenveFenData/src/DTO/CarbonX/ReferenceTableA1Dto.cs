/*
 * Holds one row of a fuel reference table: a fuel type, its CO2, CH4 and N2O values, a default
 * calorific value and a tier, each stored in a private field behind a plain get/set property. The
 * read-only Fuel property joins type and tier into one label, and the Display Order values place
 * that label first. Clone gives a copy of the row.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using RenveFen.Utilities;

namespace RenveFen.Data.DTO.CarbonX
{
    public class ReferenceTableA1Dto : ReferenceTableDtoBase
    {
        private string fuelType;
        private decimal co2;
        private decimal ch4;
        private decimal n2o;
        private decimal defaultCalorificValue;
        private int tier;

        /// <summary>
        ///     获取燃料名称，包含燃料类型和Tier值
        /// </summary>
        [Display(Order = 0)]
        public string Fuel
        {
            get
            {
                // The string is built fresh on every read, so it follows later changes to FuelType
                // or Tier. Because both " - " and " Tier " carry a space, FuelType "Coal" with
                // Tier 2 gives "Coal -  Tier 2" with two spaces. A null FuelType becomes an empty
                // string, giving " -  Tier 2".
                return FuelType + " - " + " Tier " + Tier;
            }
        }

        /// <summary>
        ///     获取或设置燃料类型
        /// </summary>
        public string FuelType
        {
            get
            {
                return fuelType;
            }
            set
            {
                fuelType = value;
            }
        }


        /// <summary>
        ///     获取或设置CO2值
        /// </summary>
        [Display(Order = 2, Name = "CO2 (KGCO2/TJ)")]
        public decimal CO2
        {
            get
            {
                return co2;
            }
            set
            {
                co2 = value;
            }
        }

        /// <summary>
        ///     获取或设置CH4值
        /// </summary>
        [Display(Order = 3)]
        public decimal CH4
        {
            get
            {
                return ch4;
            }
            set
            {
                ch4 = value;
            }
        }

        /// <summary>
        ///     获取或设置N2O值
        /// </summary>
        [Display(Order = 4)]
        public decimal N2O
        {
            get
            {
                return n2o;
            }
            set
            {
                n2o = value;
            }
        }

        /// <summary>
        ///     获取或设置默认热值
        /// </summary>
        [Display(Order = 5)]
        public decimal DefaultCalorificValue
        {
            get
            {
                return defaultCalorificValue;
            }
            set
            {
                defaultCalorificValue = value;
            }
        }

        /// <summary>
        ///     获取或设置Tier值
        /// </summary>
        [Display(Order = 6)]
        public int Tier
        {
            get
            {
                return tier;
            }
            set
            {
                tier = value;
            }
        }

        /// <summary>
        ///     创建DTO的新副本
        /// </summary>
        /// <returns>DTO的新副本</returns>
        public override object Clone()
        {
            // MemberwiseClone copies every field, including those of the base class, into a new
            // object. The fields here are decimals, an int and an immutable string, so later edits
            // to the copy do not change the source row.
            return MemberwiseClone();
        }
    }
}
