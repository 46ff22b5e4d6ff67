/*
 * Defines the carbonx_Activity entity for tbl_CS_10164_CarbonX_CarbonXActivity, which implements
 * IIdItem alongside its Id key. Each activity belongs to one carbonx_Facility through FacilityId
 * and has a collection of carbonx_Device children that refer back to it through their
 * CarbonXActivityId.
 */
namespace RenveFen.Framework.Model
{
    // tbl_CS_10164_CarbonX_CarbonXActivity
    public class carbonx_Activity : RenveFen.Framework.Model.Custom.CarbonX.IIdItem
    {
	    [System.ComponentModel.DataAnnotations.Key]
	    [System.ComponentModel.DataAnnotations.Schema.Column(Order=1)]
	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Id")]
        public int Id { get; set; } // Id (Primary key)

	    /// <summary>
	    /// Required(AllowEmptyStrings = true) rejects null but accepts an empty string, and values
	    /// over 100 characters fail validation.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.MaxLength(100)]
	    [System.ComponentModel.DataAnnotations.StringLength(100)]
	    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
	    [System.ComponentModel.DataAnnotations.Display(Name="Ipccc ode")]
        public string IPCCCode { get; set; } // IPCCCode (length: 100)

	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Activity start date")]
        public System.DateTime ActivityStartDate { get; set; } // ActivityStartDate

	    [System.ComponentModel.DataAnnotations.MaxLength(200)]
	    [System.ComponentModel.DataAnnotations.StringLength(200)]
	    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
	    [System.ComponentModel.DataAnnotations.Display(Name="Description")]
        public string Description { get; set; } // Description (length: 200)

	    /// <summary>
	    /// Non-nullable decimal, so it starts at 0 until set.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Total capacity")]
        public decimal TotalCapacity { get; set; } // TotalCapacity

	    /// <summary>
	    /// Non-nullable, so it starts at 0 and must hold an existing facility Id, since it is the
	    /// foreign key behind carbonx_Facility.
	    /// </summary>
	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Facility ID")]
        public int FacilityId { get; set; } // FacilityId

	    [System.ComponentModel.DataAnnotations.Required]
	    [System.ComponentModel.DataAnnotations.Display(Name="Valid from")]
        public System.DateTime ValidFrom { get; set; } // ValidFrom

        /// <summary>
        /// ValidFrom defaults to the local time of construction, and the empty carbonx_Device list
        /// lets devices be added before the activity is saved.
        /// </summary>
        public carbonx_Activity()
        {
            ValidFrom = System.DateTime.Now;
            carbonx_Device = new System.Collections.Generic.List<RenveFen.Framework.Model.carbonx_Device>();
        }

        // Reverse navigation

        /// <summary>
        /// Child tbl_CS_10164_CarbonX_CarbonXDevice where [tbl_CS_10164_CarbonX_CarbonXDevice].[CarbonXActivityId] point to this entity (FK_CS_REF_10164_776_00)
        /// </summary>
        public System.Collections.Generic.ICollection<RenveFen.Framework.Model.carbonx_Device> carbonx_Device { get; set; } // tbl_CS_10164_CarbonX_CarbonXDevice.FK_CS_REF_10164_776_00

        // Foreign keys

        /// <summary>
        /// Parent tbl_CS_10164_CarbonX_CarbonXFacility pointed by [CS_REF_10164_774_00] (FK_CS_REF_10164_774_00)
        /// </summary>
        public RenveFen.Framework.Model.carbonx_Facility carbonx_Facility { get; set; } // FK_CS_REF_10164_774_00
    }
}
