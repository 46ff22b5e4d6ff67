/*
 * Lists two progress bar kinds, with no other members or logic.
 */
namespace RenveFen.Utilities
{
    public enum WaitFormProgressBarType
    {
        /// <summary>
        /// Being first, Indeterminate is this enum's default value, zero.
        /// </summary>
        Indeterminate,
        Measured
    }
}
