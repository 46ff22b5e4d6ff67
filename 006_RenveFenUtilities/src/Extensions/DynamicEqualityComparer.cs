/*
 * Equality comparer whose test is a supplied delegate, called with both arguments as given.
 */
using System;
using System.Collections.Generic;

namespace RenveFen.Utilities.Extensions
{
	public sealed class DynamicEqualityComparer<T>
		: IEqualityComparer<T>
		where T : class
	{
		#region Members
		private readonly Func<T, T, bool> _func;
		#endregion

		#region Constructors
		public DynamicEqualityComparer(Func<T, T, bool> func)
		{
			_func = func;
		}
		#endregion

		#region IEqualityComparer Methods
		public bool Equals(T x, T y)
		{
			return _func(x, y);
		}

		public int GetHashCode(T obj)
		{
			// Every object shares one hash, so hashed collections compare each item through the
			// delegate.
			return 0;
		}
		#endregion
	}
}
