// Stand-in for the missing rest of Poly2Tri (own code, not the library's).
using System;
using System.Collections.Generic;

namespace Poly2Tri.Triangulation.Delaunay.Sweep
{
	public class DTSweepContext : TriangulationContext
	{
		public override TriangulationAlgorithm Algorithm => TriangulationAlgorithm.DTSweep;
	}

	/// <summary>Polygons: ear clipping. Point sets: sweep triangulation, then Delaunay edge flips.</summary>
	public static class DTSweep
	{
		public static void Triangulate( DTSweepContext tcx )
		{
			ITriangulatable t = tcx.Triangulatable;
			if( t.TriangulationMode == TriangulationMode.Polygon )
				EarClip( t.Points, t.Triangles );
			else
				Delaunay( t.Points, t.Triangles );
		}

		static Orientation Orient( TriangulationPoint a, TriangulationPoint b, TriangulationPoint c )
		{
			double d = ( b.X - a.X ) * ( c.Y - a.Y ) - ( b.Y - a.Y ) * ( c.X - a.X );
			return d > 0 ? Orientation.CCW : d < 0 ? Orientation.CW : Orientation.Collinear;
		}

		static bool Same( TriangulationPoint a, TriangulationPoint b ) => a.X == b.X && a.Y == b.Y;

		static void EarClip( IList<TriangulationPoint> pts, IList<DelaunayTriangle> tris )
		{
			var v = new List<TriangulationPoint>( pts );
			double area = 0;
			for( int j = 0; j < v.Count; j++ )
			{
				TriangulationPoint a = v[j], b = v[( j + 1 ) % v.Count];
				area += a.X * b.Y - b.X * a.Y;
			}
			if( area < 0 )
				v.Reverse(); // now counter-clockwise

			int i = 0, miss = 0;
			while( v.Count > 2 )
			{
				int n = v.Count;
				i %= n;
				TriangulationPoint p = v[( i + n - 1 ) % n], c = v[i], q = v[( i + 1 ) % n];
				Orientation o = Orient( p, c, q );
				// Drop spikes and repeats (straight corners stay); after a full pass with no ear (bad input) cut anyway.
				bool cut = miss > n || o == Orientation.Collinear && ( p.X - c.X ) * ( q.X - c.X ) + ( p.Y - c.Y ) * ( q.Y - c.Y ) >= 0;
				if( o == Orientation.CCW && !cut )
				{
					cut = true;
					foreach( var r in v )
						if( !Same( r, p ) && !Same( r, c ) && !Same( r, q ) && Orient( p, c, r ) != Orientation.CW
							&& Orient( c, q, r ) != Orientation.CW && Orient( q, p, r ) != Orientation.CW )
						{
							cut = false;
							break;
						}
				}
				if( !cut )
				{
					i++;
					miss++;
					continue;
				}
				if( o == Orientation.CCW )
					tris.Add( new DelaunayTriangle( p, c, q ) );
				v.RemoveAt( i );
				miss = 0;
			}
		}

		static void Delaunay( IList<TriangulationPoint> pts, IList<DelaunayTriangle> tris )
		{
			var s = new List<TriangulationPoint>( pts );
			s.Sort( ( a, b ) => a.X != b.X ? a.X.CompareTo( b.X ) : a.Y.CompareTo( b.Y ) );
			var u = new List<TriangulationPoint>();
			foreach( var p in s )
				if( u.Count == 0 || !Same( u[u.Count - 1], p ) )
					u.Add( p );

			// Start with a fan from the first point off the line of the first ones.
			int n = u.Count, k = 2;
			while( k < n && Orient( u[0], u[1], u[k] ) == Orientation.Collinear )
				k++;
			if( k >= n )
				return; // fewer than 3 points, or all on a line
			bool ccw = Orient( u[0], u[1], u[k] ) == Orientation.CCW;
			var T = new List<int[]>();
			var h = new List<int>(); // convex hull, counter-clockwise
			for( int i = 0; i < k; i++ )
			{
				if( i > 0 )
					T.Add( ccw ? new[] { i - 1, i, k } : new[] { i, i - 1, k } );
				h.Add( ccw ? i : k - 1 - i );
			}
			h.Add( k );

			// Sweep in x order: join each point to the hull edges it sees.
			for( int j = k + 1; j < n; j++ )
			{
				int m = h.Count, a = 0;
				bool Sees( int e ) => Orient( u[h[e % m]], u[h[( e + 1 ) % m]], u[j] ) == Orientation.CW;
				while( a < m && ( !Sees( a ) || Sees( a + m - 1 ) ) )
					a++;
				if( a == m )
					continue;
				int b = a;
				for( ; Sees( b ); b++ )
					T.Add( new[] { h[( b + 1 ) % m], h[b % m], j } );
				var nh = new List<int> { j };
				for( int e = b; e <= a + m; e++ )
					nh.Add( h[e % m] );
				h = nh;
			}

			// Flip edges until every triangle's circumcircle is empty.
			var map = new Dictionary<(int, int), int>(); // directed edge -> triangle
			void Edges( int t, bool add )
			{
				for( int e = 0; e < 3; e++ )
				{
					var key = (T[t][e], T[t][( e + 1 ) % 3]);
					if( add )
						map[key] = t;
					else
						map.Remove( key );
				}
			}
			for( int t = 0; t < T.Count; t++ )
				Edges( t, true );
			for( bool again = true; again; )
			{
				again = false;
				for( int t = 0; t < T.Count; t++ )
					for( int e = 0; e < 3; e++ )
					{
						int a = T[t][e], b = T[t][( e + 1 ) % 3], c = T[t][( e + 2 ) % 3];
						if( !map.TryGetValue( (b, a), out int w ) )
							continue;
						int d = T[w][0] + T[w][1] + T[w][2] - a - b;
						if( !InCircle( u[a], u[b], u[c], u[d] ) )
							continue;
						Edges( t, false );
						Edges( w, false );
						T[t] = new[] { a, d, c };
						T[w] = new[] { d, b, c };
						Edges( t, true );
						Edges( w, true );
						again = true;
						break;
					}
			}
			foreach( var t in T )
				tris.Add( new DelaunayTriangle( u[t[0]], u[t[1]], u[t[2]] ) );
		}

		// Is d strictly inside the circumcircle of counter-clockwise a, b, c?
		static bool InCircle( TriangulationPoint a, TriangulationPoint b, TriangulationPoint c, TriangulationPoint d )
		{
			double ax = a.X - d.X, ay = a.Y - d.Y, bx = b.X - d.X, by = b.Y - d.Y, cx = c.X - d.X, cy = c.Y - d.Y;
			double p = ( ax * ax + ay * ay ) * ( bx * cy - cx * by ), q = ( bx * bx + by * by ) * ( cx * ay - ax * cy ),
				r = ( cx * cx + cy * cy ) * ( ax * by - bx * ay );
			return p + q + r > 1e-12 * ( Math.Abs( p ) + Math.Abs( q ) + Math.Abs( r ) );
		}
	}
}
