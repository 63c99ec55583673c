/*
 * Easing helpers that turn elapsed time into a GoKit ease ratio for Lerp, plus cubic Hermite
 * interpolation between two points with tangents.
 */
using UnityEngine;

public class MathUtils 
{
	public MathUtils()
	{}

	// Use elapsed and total ratio with Lerp to get the same results as GoTween or iTween.
	public static float GetEaseRatio(GoEaseType easeType, float elapsed, float total)
	{
		GoTweenUtils.EaseFunc easeFunction = GoTweenUtils.easeFunctionForType(easeType);
		// Clamping elapsed to total holds the ratio at the end value once time runs out. The ease
		// runs from 0 with change 1, so Linear at 0.5 of 1 gives 0.5.
		return easeFunction(Mathf.Min(elapsed, total), 0, 1, total);
	}

	// Ease using elapsed and total instead of ratio.
	public static float Ease(float from, float to, GoEaseType easeType, float elapsed, float total)
	{
		return Mathf.Lerp(from, to, GetEaseRatio(easeType, elapsed, total));
	}
	
	public static Vector2 Ease(Vector2 from, Vector2 to, GoEaseType easeType, float elapsed, float total)
	{
		return Vector2.Lerp(from, to, GetEaseRatio(easeType, elapsed, total));
	}
	
	public static Vector3 Ease(Vector3 from, Vector3 to, GoEaseType easeType, float elapsed, float total)
	{
		return Vector3.Lerp(from, to, GetEaseRatio(easeType, elapsed, total));
	}
	

	public static float InterpolateSpline(float p1, float t1, float p2, float t2, float ratio)
	{
		// Cache functions as splineRatio powers
		float ratioSq = ratio * ratio;
		// At ratio 0 the weights h1 to h4 are 1, 0, 0, 0, giving p1; at 1 they are 0, 1, 0, 0,
		// giving p2; at 0.5 they are 0.5, 0.5, 0.125, -0.125.
		float ratioCube = ratioSq * ratio;
		
		// Use Hermite Basis functions
		float h1 = 2*ratioCube - 3*ratioSq + 1;
		float h2 = -2*ratioCube + 3*ratioSq; 
		float h3 = ratioCube - 2*ratioSq + ratio; 
		float h4 = ratioCube - ratioSq;
		
		// Use interpolation formula
		// http://en.wikipedia.org/wiki/Cubic_Hermite_spline#Interpolation_on_arbitrary_interval
		return h1*p1 + h2*p2 + h3*t1 + h4*t2;
	}

	/// <summary>
	/// Same basis as the float version, applied per component; tangents are not rescaled, so they
	/// act per unit of ratio.
	/// </summary>
	public static Vector3 InterpolateSpline(Vector3 p1, Vector3 t1, Vector3 p2, Vector3 t2, float ratio)
	{
		// Cache functions as splineRatio powers
		float ratioSq = ratio * ratio;
		float ratioCube = ratioSq * ratio;
		
		// Use Hermite Basis functions
		float h1 = 2*ratioCube - 3*ratioSq + 1;
		float h2 = -2*ratioCube + 3*ratioSq; 
		float h3 = ratioCube - 2*ratioSq + ratio; 
		float h4 = ratioCube - ratioSq;
		
		// Use interpolation formula
		// http://en.wikipedia.org/wiki/Cubic_Hermite_spline#Interpolation_on_arbitrary_interval
		return (h1 * p1) + (h2 * p2) + (h3 * t1) + (h4 * t2);
	}
}
