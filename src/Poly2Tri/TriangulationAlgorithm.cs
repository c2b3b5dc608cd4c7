namespace Poly2Tri
{
    /// <summary>
    /// Algorithm used during triangulation.
    /// </summary>
    public enum TriangulationAlgorithm
    {
        /// <summary>
        /// This is the only member, so it is also the default value (0).
        /// </summary>
        DTSweep
    }
}
