/*
 * Holds one device entry for an activity as a plain data object. Its properties carry
 * data-annotation rules that validators and generated forms read, and the class adds no checks of
 * its own. Copies are made through Clone.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX
{
    public class DeviceDto : DtoBase
    {
        /// <summary>
        /// Setting AllowEmptyStrings to false rejects null, empty and whitespace-only names, and
        /// the length attributes cap a name at 100 characters.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [StringLength(100)]
        [Display(Name = "Name")]
        [MaxLength(100)]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }
        private string _Name;
        [Required(AllowEmptyStrings = false)]
        [StringLength(100)]
        [Display(Name = "Type")]
        [MaxLength(100)]
        public string Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                this._Type = value;
            }
        }
        private string _Type;
        /// <summary>
        /// Required cannot fail on an int, so Range is what rejects zero or negative counts; an
        /// unset count stays 0 and fails.
        /// </summary>
        [Required]
        [Display(Name = "Number of devices")]
        [Range(1, int.MaxValue)]
        public int NumberOfDevices
        {
            get
            {
                return this._NumberOfDevices;
            }
            set
            {
                this._NumberOfDevices = value;
            }
        }
        private int _NumberOfDevices;
        [StringLength(200)]
        [Display(Name = "Comment")]
        [MaxLength(200)]
        public string Comment
        {
            get
            {
                return this._Comment;
            }
            set
            {
                this._Comment = value;
            }
        }
        private string _Comment;
        /// <summary>
        /// Hidden from generated forms and property grids, and since an int is never null, an unset
        /// id of 0 still passes Required.
        /// </summary>
        [Display(Name = "Activity ID", AutoGenerateField = false)]
        [Browsable(false)]
        [Required]
        public int ActivityId
        {
            get
            {
                return this._ActivityId;
            }
            set
            {
                this._ActivityId = value;
            }
        }
        private int _ActivityId;
        /// <summary>
        /// With no annotations, an unset value stays DateTime.MinValue and passes validation.
        /// </summary>
        public DateTime ValidFrom
        {
            get
            {
                return this._ValidFrom;
            }
            set
            {
                this._ValidFrom = value;
            }
        }
        private DateTime _ValidFrom;
        /// <summary>
        /// The copy is shallow, but every field is a string, int or DateTime, so it shares no
        /// mutable state with the original.
        /// </summary>
        public override object Clone()
        {
            return this.MemberwiseClone();
        }
        /// <summary>
        /// Being static, one logger serves every instance and clone.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DeviceDto));
    }
}
