using UnityEngine;
using BradeRel.Unity;


namespace BradeRel.Unity
{
	public static class CSMathf
	{
		/// <summary>
		/// Scales position and size alike, e.g. (10,20,30,40) times 2 gives (20,40,60,80).
		/// </summary>
		public static Rect Multiply( Rect rect, float val )
		{
			Rect result = new Rect( rect );
			result.x *= val;
			result.y *= val;
			result.width *= val;
			result.height *= val;

			return result;
		}

	}
}
