using UnityEngine;

/// <summary>
/// De Casteljau style Bezier evaluation by nested linear interpolation; t is not clamped.
/// </summary>
public static class BezierCurve
{
	public static Vector3 CubicBezier(Vector3 Start, Vector3 _P1, Vector3 _P2, Vector3 end, float _t)
	{
		// Blends two quadratics over the shifted control points; t = 0 returns Start and t = 1
		// returns end.
		return ((1 - _t) * QuadraticBezier(Start, _P1, _P2, _t)) + (_t * QuadraticBezier(_P1, _P2, end, _t));
	}

	public static Vector3 QuadraticBezier(Vector3 start, Vector3 _P1, Vector3 end, float _t)
	{
		return ((1 - _t) * LinearBezier(start, _P1, _t)) + _t * LinearBezier(_P1, end, _t);
	}

	public static Vector3 LinearBezier( Vector3 start, Vector3 end, float _t)
	{
		// At t = 0.5 this gives the midpoint, for example (0,0,0) and (2,0,0) give (1,0,0).
		return ((1 - _t) * start) + _t * (end);
	}
}
