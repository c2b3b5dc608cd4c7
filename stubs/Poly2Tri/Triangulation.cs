// Stand-in for the missing rest of Poly2Tri (own code, not the library's).
using System.Collections.Generic;

namespace Poly2Tri.Triangulation
{
	public class TriangulationPoint
	{
		public double X, Y;

		public TriangulationPoint( double x, double y ) { X = x; Y = y; }
	}

	public class PolygonPoint : TriangulationPoint
	{
		public PolygonPoint( double x, double y ) : base( x, y ) { }
	}

	public class DelaunayTriangle
	{
		/// <summary>The 3 corners, counter-clockwise.</summary>
		public TriangulationPoint[] Points { get; }

		public DelaunayTriangle( TriangulationPoint a, TriangulationPoint b, TriangulationPoint c ) { Points = new[] { a, b, c }; }
	}

	/// <summary>Something to triangulate: its points in, its triangles out.</summary>
	public interface ITriangulatable
	{
		IList<TriangulationPoint> Points { get; }
		IList<DelaunayTriangle> Triangles { get; }
		TriangulationMode TriangulationMode { get; }
	}

	public abstract class TriangulationContext
	{
		public abstract TriangulationAlgorithm Algorithm { get; }
		public ITriangulatable Triangulatable { get; private set; }

		public void PrepareTriangulation( ITriangulatable t )
		{
			Triangulatable = t;
			t.Triangles.Clear();
		}
	}
}
