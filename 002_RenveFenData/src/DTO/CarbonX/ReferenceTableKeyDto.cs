/*
 * Pairs a string key with a collection of reference-table rows.
 */
using System.Collections.Generic;

namespace RenveFen.Data.DTO.CarbonX
{
    public class ReferenceTableKeyDto<T> : DtoBase where T : ReferenceTableDtoBase
    {
        private string _keyValue;
        private ICollection<T> _values;
        public ReferenceTableKeyDto()
        {
            // Starting with an empty list lets callers add rows without a null check.
            Values = new List<T>();
        }
        public string KeyValue
        {
            get { return _keyValue; }
            set { _keyValue = value; }
        }
        public ICollection<T> Values
        {
            get { return _values; }
            set { _values = value; }
        }

        public override object Clone()
        {
            // The shallow copy shares the same Values collection with the source.
            return MemberwiseClone();
        }
    }
}
