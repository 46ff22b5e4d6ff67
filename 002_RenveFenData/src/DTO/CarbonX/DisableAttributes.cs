/*
 * Two property-only markers with no logic: one is a bare flag, the other stores a boolean value
 * and another field's name, fixed at construction and read through getters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using RenveFen.Utilities;
using System.Linq.Expressions;
using DevExpress.XtraEditors.Filtering;
using Attribute = System.Attribute;

namespace RenveFen.Data.DTO.CarbonX {
	[AttributeUsage(AttributeTargets.Property)]
	public class DisableColumnAttribute : Attribute {
		public DisableColumnAttribute() {
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class DisableOtherOnBooleanValueAttribute : Attribute {
		private readonly bool _predicateValue;
		private readonly string _otherFieldName;

		/// <summary>
		/// otherFieldName is kept as given; nothing checks that such a field exists.
		/// </summary>
		public DisableOtherOnBooleanValueAttribute(bool predicateValue, string otherFieldName) {
			_predicateValue = predicateValue;
			_otherFieldName = otherFieldName;
		}

		public bool PredicateValue {
			get {
				return _predicateValue;
			}
		}

		public string OtherFieldName {
			get {
				return _otherFieldName;
			}
		}
	}
}
