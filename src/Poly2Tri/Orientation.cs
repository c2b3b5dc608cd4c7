namespace Poly2Tri
{
    /// <summary>
    /// CW = Clockwise
    /// CCW = Counter clockwise
    /// Collinear = Points on a common line
    /// </summary>
    public enum Orientation
    {
        /// <summary>
        /// Values follow declaration order: CW is 0, CCW is 1 and Collinear is 2.
        /// </summary>
        CW,
        CCW,
        Collinear
    }
}
