namespace RenveFen.Data.Objects
{
    /// <summary>
    /// DA180 form names; underscores stand for the dots of the actual name (see DA180FormNameExtensions.ToActualName).
    /// </summary>
    public enum DA180FormNames
    {
        DA180,
        DA180_01A1,
        DA180_01B2,
        DA180_02,
    }
}
