namespace CALTADEX.CalibrationKit.Analysis
{
    /// <summary>
    /// The kind of curve fit to a step wedge; the value is the polynomial degree.
    /// </summary>
    public enum CurveType
    {
        Linear = 1,
        Quadratic = 2,
        Cubic = 3
    }
}
