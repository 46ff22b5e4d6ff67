namespace RenveFen.Data.DTO.CarbonX
{
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;

    public abstract class DtoBase
    {
        private int id;

        /// <summary>
        /// Clones this object into a new instance and returns a reference to it
        /// </summary>
        public abstract object Clone();

        /// <summary>
        /// Hidden from generated forms and property grids so the identifier is never edited by
        /// hand.
        /// </summary>
        [Display(AutoGenerateField = false)]
        [Browsable(false)]
        public int Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }
    }
}
