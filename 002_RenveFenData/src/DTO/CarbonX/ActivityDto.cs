/*
 * Holds one activity record as a plain data object whose properties carry data-annotation rules
 * for validation and display, such as required fields, length limits of 100 and 200 characters,
 * and fields kept out of generated forms. Each property only reads and writes its backing field,
 * so the object holds no other state and needs no call order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RenveFen.Data.DTO.CarbonX
{
    [DisplayColumns(new string[] { "IPCCCode", "ActivityStartDate", "Description", "ValidFrom" })]
    public class ActivityDto : DtoBase
    {
        private string _IPCCCode;
        private DateTime _ActivityStartDate;
        private string _Description;
        private decimal _TotalCapacity;
        private int _FacilityId;
        private DateTime _ValidFrom;
        private CalculationType _CalculationType;
        // The constructor does not create this collection, so it stays null until a caller assigns
        // one.
        private ICollection<DeviceDto> _Devices;

        [Required]
        [MaxLength(100)]
        [Display(Name = "IPCC Code")]
        [StringLength(100)]
        public string IPCCCode
        {
            get => _IPCCCode;
            set => _IPCCCode = value;
        }

        [Required]
        [Display(Name = "Activity start date")]
        public DateTime ActivityStartDate
        {
            get => _ActivityStartDate;
            set => _ActivityStartDate = value;
        }

        [Display(Name = "Description")]
        [MaxLength(200)]
        [StringLength(200)]
        public string Description
        {
            get => _Description;
            set => _Description = value;
        }

        [Required]
        [Display(Name = "Total capacity")]
        public decimal TotalCapacity
        {
            get => _TotalCapacity;
            set => _TotalCapacity = value;
        }

        [Required]
        [Display(AutoGenerateField = false, Name = "Facility ID")]
        [Browsable(false)]
        public int FacilityId
        {
            get => _FacilityId;
            set => _FacilityId = value;
        }

        public DateTime ValidFrom
        {
            get => _ValidFrom;
            set => _ValidFrom = value;
        }

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public CalculationType CalculationType
        {
            get => _CalculationType;
            set => _CalculationType = value;
        }

        [Editable(false)]
        public ICollection<DeviceDto> Devices
        {
            get => _Devices;
            set => _Devices = value;
        }

        #region Ctor
        public ActivityDto()
        {
            // Description starts as an empty string rather than null, while IPCCCode stays null
            // until set and so fails its Required rule.
            Description = "";
        }
        #endregion Ctor

        #region Methods
        public override object Clone()
        {
            // MemberwiseClone makes a shallow copy, so the clone shares the same Devices
            // collection object, and adding a device through one is visible through the other.
            return MemberwiseClone();
        }
        #endregion Methods
    }
}
