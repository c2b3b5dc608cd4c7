/*
 * Names three triangulation modes; unnumbered values follow declaration order, so Unconstrained is
 * 0.
 */
namespace Poly2Tri
{
    public enum TriangulationMode
    {
        Unconstrained,
        Constrained,
        Polygon
    }
}
