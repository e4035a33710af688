using UnityEngine;
using System;
using System.Collections.Generic;
using Math;

public static class PolygonUtil
{
	
	/// <summary>
	/// Ear-clipping triangulation. Returns a flat array of point indexes, three per triangle.
	/// Returns an empty array for fewer than 3 points, and a partial array if no ear can be found.
	/// </summary>
	public static int[] Triangulate( IList<Vector2> points )
	{
		// A list to hold the triangle vertex indexes
		List<int> trgls = new List<int>();
		
		// The number of points defining the polygon
		int n=points.Count;
		
		// Hacky way to deal with failure when less than 3 points are defined
		if( n < 3 )
			return trgls.ToArray();
		
		// An array for storing the list of vertices left to deal with
		int[] vertices = new int[n];
		
		// Ensure vertices are ordered in clockwise order
	    if( Clockwise(points) )
	    {
	        // Clockwise keeps the input order. Otherwise the order is reversed so that IsEar's
	        // winding test sees one consistent orientation.
	        for (int v = 0; v < n; v++)
	            vertices[v] = v;
	    }
	    else
	    {
	   		for (int v = 0; v < n; v++)
	            vertices[v] = (n - 1) - v;
	    }
	    
	    // The recursion limit (twice the number of vertices left to process)
	    int nv = n;
		// This is a guard, not recursion. If 2*nv probes go by without clipping an ear, the
		// polygon is taken as degenerate or self-intersecting, and the triangles found so far are
		// returned.
		int probesLeft = 2 * nv;
		
		// Recursively pare triangles from the polygon,
		// until there is nothing left to pare
	    for (int v = nv - 1; nv > 2; ) // hare and tortoise
        {
	        // The post-decrement means a budget of 2*nv allows 2*nv probes, and the next probe
	        // returns.
	        if (0 >= (probesLeft--))
	        	// If we get here without running out of points,
	        	// something is wrong with our input polygon
	            return trgls.ToArray();
	
	        // Pare off an ear
	        
	        // ---------
	        // Hare moves
	        // ---------
	        
	        // Let this vertex be the start of our prospective ear
	        int u = v;
	        
	        // Ensure we don't fall off the top of
	        // the array, when we increment
	        if (nv <= u)
	            u = 0;
	        
	        // Get the next vertex in our prospective ear
	        v = u + 1;
	        
	        // Ensure we don't fall off the top of the array
	        // when we increment
	        if (nv <= v)
	            v = 0;
	
	        // Get the index for our final vertex in our prospective ear
	        int w = v + 1;
	        
	        // Ensure we don't fall off the top of the array
	        // when we increment
	        if (nv <= w)
	            w = 0;
	
	        // ---------
	        // Handle triangle 
	        // ---------
	        
	        if( IsEar(u, v, w, nv, vertices, points) )
	        {
	        	// Three points define our triangle, u, v and w
	            int a = vertices[u];
	            int b = vertices[v];
	            int c = vertices[w];
				
	            // Save triangle to our output trangles array
	            trgls.Add(a);
	            trgls.Add(b);
	            trgls.Add(c);
	
	
	            // --------
	            // Remove v from the remaining polygon
	            // --------
	            {
		            // Shifting down closes the gap left by v, so indexes 0..nv-2 stay the live
		            // ring. The next probe then starts at the slot that followed v.
		            for (int j = v; j + 1 < nv; j++)
		                vertices[j] = vertices[j + 1];
	            }
	
	            // One less vertex to deal with
	            nv--;
	
	            // And reset our recursion limit
	            probesLeft = 2 * nv;
	        }
	    }
	    
	    // Ugh, the spice must flow in order. Reverse the triangles.
	    trgls.Reverse();
	    // Reversing flips the winding of every triangle as well as their order. Each emitted
	    // triple becomes (c, b, a).
	    return trgls.ToArray();
	
	}
	
	// A simple check for whether a polygon is clockwise or anticlockwise
	public static bool Clockwise( IList<Vector2> points)
	{
	    int n = points.Count;
	    
	    float A = 0.0f;
	    // Shoelace sum with p trailing q, so the last-to-first edge is included. A square
	    // (0,0),(1,0),(1,1),(0,1) gives +2. In these Y-up coordinates that is counter-clockwise,
	    // even though the method name says clockwise.
	    for ( int p = n - 1, q = 0; q < n; p = q++)
	    {
	    	Vector2 p1 = points[p];
	    	Vector2 p2 = points[q];
	        A += p1.x * p2.y - p2.x * p1.y;
	    }
	    return (A > 0.0f);
	}
	
	static bool IsEar( int u, int v, int w, 
						int pointsLeft, int[] vertices, IList<Vector2> points)
	{
		// Mathf.Epsilon is the smallest positive float, so in practice this only rejects turns
		// that are exactly collinear or reflex.
		float epsilon = Mathf.Epsilon;
		
	    // The three vertices comprising the prospective ear
	    Vector2 p1 = points[vertices[u]];
	    Vector2 p2 = points[vertices[v]];
	    Vector2 p3 = points[vertices[w]];
	    
	    // This checks for a clockwise winding (because of the way the
	    // two-dimensional cross-product is calculated).
	    if ( epsilon > (((p2.x - p1.x) * (p3.y - p1.y)) - ((p2.y - p1.y) * (p3.x - p1.x))) )
	    	// This vertex is reflex or collinear
	        return false;
	    
	    // Second round of tests checks that no other vertices lie inside the
	    // ear we want to check
	    for (int i=0; i < pointsLeft; i++ ) 
	    {
	    	// Skip the three vertices for this ear!
	        if ((i == u) || (i == v) || (i == w))
	            continue;
	        
	        // What will be checked for insideness
	        Vector2 p = points[vertices[i]];
	        
	        // If it is inside the triangle, this is not an ear
	        if(InsideTriangle(p1, p2, p3, p))
	            return false;
	    }
	    
	    // We've exhausted the tests. This vertex is an ear.
	    return true;
	}

	
	/// <summary>
	/// True when p is on or left of all three edges, which also counts points lying on an edge or a
	/// vertex. This rejects ears that merely touch another vertex.
	/// </summary>
	static bool InsideTriangle(Vector2 a, Vector2 b, Vector2 c, Vector2 p)
	{
	    float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
	    float cCROSSap, bCROSScp, aCROSSbp;
	
	    // The three edges comprising the triangle
	    ax = c.x - b.x; ay = c.y - b.y;
	    bx = a.x - c.x; by = a.y - c.y;
	    cx = b.x - a.x; cy = b.y - a.y;
	
	    // The point we want to know if is in the triangle
	    apx = p.x - a.x; apy = p.y - a.y;
	    bpx = p.x - b.x; bpy = p.y - b.y;
	    cpx = p.x - c.x; cpy = p.y - c.y;
	
	    // A bunch of calculations
	    aCROSSbp = ax * bpy - ay * bpx;
	    cCROSSap = cx * apy - cy * apx;
	    bCROSScp = bx * cpy - by * cpx;
		
		// The all important test
	    return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
	
	
	/// <summary>
	/// Returns two points per input vertex, (c - n2, c + n2), pushed halfWidth off the path along
	/// the corner bisector. The result holds 2*Count entries. It needs at least 2 vertices.
	/// </summary>
	public static Vector2[] GetBorderVertices(IList<Vector2> vertices, float borderWidth, bool closed)
	{
		int size = vertices.Count;
		Vector2[] borderVertices = new Vector2[size*2];
		
		float halfWidth = 0.5f*borderWidth;

		int currentVertex = -1;
		int firstIdx = 0;
		
		// From here size is the last index. The loop handles the interior vertices, and the final
		// block handles the last vertex.
		size--;
		
		Vector2 c = vertices[0];
		Vector2 p = vertices[size];
		// n points from the current vertex back to the previous one. For a closed path, vertex 0's
		// previous vertex is the last vertex.
		Vector2 n = p - c;
		n.Normalize();
		Vector2 n2, tmp, t;
		float d;
		
		// An open path starts with a square cap, perpendicular to the first segment, and then
		// begins the loop at vertex 1.
		if (!closed)
		{
			++firstIdx;
			
			Vector2 u = vertices[1];
			tmp = u - c;
			tmp.Normalize();
			n2 = Vector2Util.PerpCopy(tmp);
			n2 *= halfWidth;
			borderVertices[++currentVertex] = c - n2;
			borderVertices[++currentVertex] = c + n2;
			p = c;
			c = u;
			n = -tmp;
		}
		
		for(int i = firstIdx; i < size; ++i)
		{
			Vector2 u = vertices[i+1];
			tmp = u - c;
			tmp.Normalize();

			// t runs along the corner bisector of the outgoing direction and the reversed incoming
			// direction. Its perpendicular is the miter direction.
			t = tmp - n;
			t.Normalize();
			n2 = Vector2Util.PerpCopy(t);
			
			// Dividing by |cos| of the half-angle keeps the strip halfWidth wide on both segments.
			// At a 90° turn, d≈0.707, so the offset is halfWidth*1.414. Sharp turns make the
			// offset grow without bound.
			d = Vector2Util.Dot(tmp, t);
			if(d > 0)
				n2 *= halfWidth / d;
			else if(d < 0)
				n2 *= halfWidth / -d;
			else
			{
				// When d is 0 and tmp equals n, the path folds straight back and t is zero. The
				// fallback is the plain perpendicular of the outgoing segment.
				if (n2 == Vector2Util.ZERO) 
				{
					n2 = Vector2Util.PerpCopy(u - c);
					n2.Normalize();
				}
				n2 *= halfWidth;
			}

			borderVertices[++currentVertex] = c - n2;
			borderVertices[++currentVertex] = c + n2;
			p = c;
			c = u;
			n = -tmp;
		}
		
		// For a closed path, the last vertex is mitred against the segment back to vertex 0. For
		// an open path, it gets a square end cap.
		n2 = new Vector2(0, 0);
		if (closed)
		{
			Vector2 u = vertices[0];
			tmp = u - c;
			tmp.Normalize();
			t = tmp - n;
			t.Normalize();
			n2 = Vector2Util.PerpCopy(t);
			
			d = Vector2Util.Dot(tmp, t);
			if(d > 0)
				n2 *= halfWidth / d;
			else if(d < 0)
				n2 *= halfWidth / -d;
			else
			{
				if (n2 == Vector2Util.ZERO) 
				{
					n2 = Vector2Util.PerpCopy(u - c);
					n2.Normalize();
				}
				n2 *= halfWidth;
			}
		}
		else
		{
			tmp = c - p;
			tmp.Normalize();
			n2 = Vector2Util.PerpCopy(tmp);
			n2 *= halfWidth;
		}

		borderVertices[++currentVertex] = c - n2;
		borderVertices[++currentVertex] = c + n2;

		return borderVertices;
	}
	
	/// <summary>
	/// Each point keeps its x and y, and z is set to 0 through Unity's implicit Vector2-to-Vector3
	/// conversion.
	/// </summary>
	public static Vector3[] To3D( IList<Vector2> vertices2D)
	{
		Vector3[] vertices3D = new Vector3[vertices2D.Count];
		for(int i = 0; i < vertices3D.Length; ++i)
			vertices3D[i] = vertices2D[i];
		return vertices3D;
		
	}
	
	/// <summary>
	/// Signed shoelace area, positive for counter-clockwise order in Y-up coordinates. Throws on an
	/// empty list.
	/// </summary>
	public static float ComputeArea(IList<Vector2> vertices)
	{
		float result = 0;
		int size = vertices.Count;
		Vector2 p = vertices[size-1];
		for(int i = 0; i < size; ++i)
		{
			Vector2 c = vertices[i];
			result += Vector2Util.Cross(p, c);
			p = c;
		}
		return result * 0.5f;
	}
	
	/// <summary>
	/// Standard polygon centroid: sum((p0+p1)*cross) / (6*area). Here signedArea is twice the area,
	/// so 3*signedArea equals 6*area. A zero-area polygon divides by zero.
	/// </summary>
	public static Vector2 ComputeCentroid(IList<Vector2> vertices)
	{
		float signedArea = 0;
		Vector2 centroid = new Vector2();
		int size = vertices.Count;
		Vector2 p0 = vertices[size-1];
		for(int i = 0; i < size; ++i)
		{
			Vector2 p1 = vertices[i];
			float c = Vector2Util.Cross(p0, p1);
			signedArea += c;
			centroid += (p0 + p1) * c;
			p0 = p1;
		}
		return centroid / (3 * signedArea);
	}
	
	
}
