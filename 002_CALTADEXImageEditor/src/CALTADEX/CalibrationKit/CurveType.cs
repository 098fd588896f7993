namespace CALTADEX.CalibrationKit.Analysis
{
    /// <summary>
    /// The kind of curve fit to a step wedge; the value is the polynomial degree, and None (no fit yet) is 0.
    /// </summary>
    public enum CurveType
    {
        None = 0,
        Linear = 1,
        Quadratic = 2,
        Cubic = 3
    }
}
