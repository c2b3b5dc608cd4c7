// Stand-in for the missing rest of Poly2Tri (own code, not the library's).
// ConstrainedPointSet does NOT enforce its constraint edges: it gives the plain Delaunay triangles of its points.
using System.Collections.Generic;

namespace Poly2Tri.Triangulation.Sets
{
	public class PointSet : ITriangulatable
	{
		public IList<TriangulationPoint> Points { get; }
		public IList<DelaunayTriangle> Triangles { get; } = new List<DelaunayTriangle>();
		public virtual TriangulationMode TriangulationMode => TriangulationMode.Unconstrained;

		public PointSet( IList<TriangulationPoint> points ) { Points = new List<TriangulationPoint>( points ); }
	}

	public class ConstrainedPointSet : PointSet
	{
		public override TriangulationMode TriangulationMode => TriangulationMode.Constrained;

		/// <param name="constraintIndices">Pairs of point indices (edges); ignored here.</param>
		public ConstrainedPointSet( IList<TriangulationPoint> points, int[] constraintIndices ) : base( points ) { }
	}
}
