namespace RenveFen.Utilities.Extensions;

public static class IntegerExtensions
{
	public static int RoundToNearestMultipleOf(this int value, int multiple)
	{
		var remainder = value % multiple;
		var rounded = value - remainder;
		if (remainder >= multiple - remainder) // Round up if remainder is at least half of the multiple
		{
			rounded += multiple;
		}
		return rounded;
	}

	public static string ToScriptNumberRange(this int scriptNumber)
	{
		// Subtracting one keeps multiples of ten at the end of their range: 30 gives 0021-0030.
		var rangeStart = ((scriptNumber - 1) / 10 * 10) + 1;
		var rangeEnd = rangeStart + 9;
		return $"{rangeStart:0000}-{rangeEnd:0000}";
	}
}
