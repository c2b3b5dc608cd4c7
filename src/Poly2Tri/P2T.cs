using Poly2Tri.Triangulation;
using Poly2Tri.Triangulation.Sets;
using Poly2Tri.Triangulation.Delaunay.Sweep;

namespace Poly2Tri
{
	/// <summary>
	/// Entry point for triangulation. Every overload ends in DTSweep, the only algorithm handled.
	/// </summary>
	public static class P2T
	{
		private static TriangulationAlgorithm _defaultAlgorithm = TriangulationAlgorithm.DTSweep;

		/// <summary>
		/// Triangulate a PolygonSet
		/// </summary>
		/// <param name="ps"></param>
		public static void Triangulate( PolygonSet ps )
		{
			foreach( var p in ps.Polygons )
				P2T.Triangulate( p );
		}

		/// <summary>
		/// Triangulate a polygon
		/// </summary>
		/// <param name="p"></param>
		public static void Triangulate( Polygon p )
		{
			P2T.Triangulate( _defaultAlgorithm, p );
		}

		/// <summary>
		/// Fast triangulation of point set.
		/// </summary>
		/// <param name="cps"></param>
		public static void Triangulate( ConstrainedPointSet cps )
		{
			P2T.Triangulate( _defaultAlgorithm, cps );
		}

		public static void Triangulate( PointSet ps )
		{
			P2T.Triangulate( _defaultAlgorithm, ps );
		}

		/// <summary>
		/// Create a triangulation context with the specified algorithm.
		/// </summary>
		/// <param name="algorithm"></param>
		/// <returns></returns>
		public static TriangulationContext CreateContext( TriangulationAlgorithm algorithm )
		{
			// Any algorithm value falls through to the same case, so a DTSweepContext is always
			// returned.
			switch( algorithm )
			{
				case TriangulationAlgorithm.DTSweep:
				default:
					return new DTSweepContext();
			}
		}

		public static void Triangulate( TriangulationAlgorithm algorithm, ITriangulatable t )
		{
			TriangulationContext tcx = P2T.CreateContext( algorithm );
			// The input is loaded into the context before the sweep, which works only on the
			// context.
			tcx.PrepareTriangulation( t );

			P2T.Triangulate( tcx );
		}

		/// <summary>
		/// Triangulate
		/// </summary>
		public static void Triangulate( TriangulationContext tcx )
		{
			switch( tcx.Algorithm )
			{
				case TriangulationAlgorithm.DTSweep:
				default:
					// Every context is cast to DTSweepContext, so passing one not made by
					// CreateContext throws InvalidCastException.
					DTSweep.Triangulate( (DTSweepContext)tcx );
					break;
			}
		}

		public static void Warmup()
		{
		}
	}
}
