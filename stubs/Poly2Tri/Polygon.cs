// Stand-in for the missing rest of Poly2Tri (own code, not the library's).
using System.Collections.Generic;
using Poly2Tri.Triangulation;

namespace Poly2Tri
{
	/// <summary>A simple polygon (points in order, either winding), filled by ear clipping.</summary>
	public class Polygon : ITriangulatable
	{
		public IList<TriangulationPoint> Points { get; }
		public IList<DelaunayTriangle> Triangles { get; } = new List<DelaunayTriangle>();
		public TriangulationMode TriangulationMode => TriangulationMode.Polygon;

		public Polygon( IList<PolygonPoint> points ) { Points = new List<TriangulationPoint>( points ); }
	}

	public class PolygonSet
	{
		readonly List<Polygon> _polygons = new List<Polygon>();

		public IEnumerable<Polygon> Polygons => _polygons;

		public void Add( Polygon p ) { _polygons.Add( p ); }
	}
}
