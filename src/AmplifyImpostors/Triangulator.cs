/*
 * Splits a simple polygon into triangles by ear clipping. Points are stored once at construction,
 * with y optionally flipped to 1 - y. Triangulate clips over an index array, order, that shrinks
 * as ears are cut, so the point list itself never changes. Area picks a counter-clockwise order
 * for clipping, and InsideTriangle rejects any ear that contains another remaining vertex, using
 * the signs of three Vector2Ex.Cross values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AmplifyImpostors
{
	public class Triangulator
	{
		private List<Vector2> m_points = new List<Vector2>();

		public List<Vector2> Points
		{
			get { return m_points; }
		}

		public Triangulator( Vector2[] points )
		{
			m_points = new List<Vector2>( points );
		}

		/// <summary>
		/// A call with only points binds to the one-argument constructor, so y is flipped only when
		/// invertY is passed explicitly as true.
		/// </summary>
		public Triangulator( Vector2[] points, bool invertY = true )
		{
			if( invertY )
			{
				m_points = new List<Vector2>();
				for( int i = 0; i < points.Length; i++ )
				{
					// For example, y = 0.25 becomes 0.75; the flip also reverses the winding,
					// which the Area check in Triangulate absorbs.
					m_points.Add( new Vector2( points[ i ].x, 1f - points[ i ].y ) );
				}
				return;
			}

			m_points = new List<Vector2>( points );
		}

		/// <summary>
		/// Returns the triangle indices of the polygon, found by ear clipping.
		/// </summary>
		public int[] Triangulate()
		{
			List<int> indices = new List<int>();

			int pointCount = m_points.Count;
			if( pointCount < 3 )
				return indices.ToArray();

			int[] order = new int[ pointCount ];
			// A positive signed area means counter-clockwise; otherwise order is reversed, so the
			// convexity test in Snip can always require a positive cross product.
			if( Area() > 0f )
			{
				for( int i = 0; i < pointCount; i++ )
					order[ i ] = i;
			}
			else
			{
				for( int i = 0; i < pointCount; i++ )
					order[ i ] = pointCount - 1 - i;
			}

			int remaining = pointCount;
			// attempts counts tries since the last cut; after 2 * remaining misses the partial
			// index list is returned.
			int attempts = 2 * remaining;
			int current = remaining - 1;
			while( remaining > 2 )
			{
				// a non-simple polygon never finishes clipping
				if( attempts-- <= 0 )
					return indices.ToArray();

				// previous, current and next are consecutive positions in order, wrapping to 0:
				// with remaining = 4 the first try is 3, 0, 1 and the next is 0, 1, 2.
				int previous = current;
				if( remaining <= previous )
					previous = 0;

				current = previous + 1;
				if( remaining <= current )
					current = 0;

				int next = current + 1;
				if( remaining <= next )
					next = 0;

				if( Snip( previous, current, next, remaining, order ) )
				{
					indices.Add( order[ previous ] );
					indices.Add( order[ current ] );
					indices.Add( order[ next ] );

					// The clipped vertex is dropped by shifting later entries left one place, so
					// the first remaining entries of order stay the live polygon.
					int target = current;
					for( int source = current + 1; source < remaining; source++ )
					{
						order[ target ] = order[ source ];
						target++;
					}

					remaining--;
					attempts = 2 * remaining;
				}
			}

			// Reversing the flat list reverses each triple, so triangles come out in the opposite
			// winding to the counter-clockwise order used while clipping.
			indices.Reverse();
			return indices.ToArray();
		}

		private float Area()
		{
			int count = m_points.Count;
			float area = 0f;
			int previous = count - 1;
			int current = 0;
			while( current < count )
			{
				Vector2 p = m_points[ previous ];
				Vector2 q = m_points[ current ];
				// Shoelace sum over each edge: the unit square (0,0),(1,0),(1,1),(0,1) sums to 2,
				// giving area 1.
				area += p.x * q.y - q.x * p.y;
				previous = current++;
			}
			return area * 0.5f;
		}

		private bool Snip( int u, int v, int w, int n, int[] V )
		{
			Vector2 a = m_points[ V[ u ] ];
			Vector2 b = m_points[ V[ v ] ];
			Vector2 c = m_points[ V[ w ] ];

			// Corners whose cross product is below Mathf.Epsilon are rejected, which excludes
			// reflex and collinear corners.
			if( Mathf.Epsilon > ( b.x - a.x ) * ( c.y - a.y ) - ( b.y - a.y ) * ( c.x - a.x ) )
				return false;

			for( int p = 0; p < n; p++ )
			{
				if( p == u || p == v || p == w )
					continue;

				Vector2 point = m_points[ V[ p ] ];
				if( InsideTriangle( point, a, b, c ) )
					return false;
			}
			return true;
		}

		private bool InsideTriangle( Vector2 pt, Vector2 v1, Vector2 v2, Vector2 v3 )
		{
			// The point counts as inside only when all three sign tests agree.
			bool b1 = Vector2Ex.Cross( pt, v1, v2 ) < 0f;
			bool b2 = Vector2Ex.Cross( pt, v2, v3 ) < 0f;
			bool b3 = Vector2Ex.Cross( pt, v3, v1 ) < 0f;
			return b1 == b2 && b2 == b3;
		}
	}
}
