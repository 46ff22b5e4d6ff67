/*
 * Property-only attribute that stores an optional predicate method name, set as a named argument.
 * It only holds the string and checks nothing itself.
 */
using System;

namespace RenveFen.Data.DTO.CarbonX
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcludeFromNewObjectAttribute : Attribute
    {
        private string predicateMethodName;

        public string PredicateMethodName
        {
            get
            {
                return this.predicateMethodName;
            }
            set
            {
                this.predicateMethodName = value;
            }
        }
    }
}
