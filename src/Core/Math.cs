using UnityEngine;

namespace Core
{
    public class Math {
        public Math()
        {
        }
        /// <summary>
        /// Multiplys the specified v1 and v2.
        /// </summary>
        /// <returns>The multiply.</returns>
        /// <param name="v1">V1.</param>
        /// <param name="v2">V2.</param>
        public static Vector2 Multiply( Vector2 v1, Vector2 v2 )
        {
            // Component-wise product, not a dot product; (2,3) with (4,5) gives (8,15).
            return new Vector2( v1.x * v2.x, v1.y * v2.y );
        }

       
        /// <summary>
        /// Sign the specified p1, p2 and p3.
        /// </summary>
        /// <param name="p1">P1.</param>
        /// <param name="p2">P2.</param>
        /// <param name="p3">P3.</param>
        private static float Sign(Vector3 p1, Vector3 p2, Vector3 p3)
        {
            // Cross product of p1-p3 and p2-p3 on the x/z plane, with y ignored; its sign tells
            // which side of the p3-p2 line p1 lies on.
            return (p1.x - p3.x) * (p2.z - p3.z) - (p2.x - p3.x) * (p1.z - p3.z);
        }

        /// <summary>
        /// Points the in triangle.
        /// </summary>
        /// <returns><c>true</c>, if in triangle was pointed, <c>false</c> otherwise.</returns>
        /// <param name="point">Point.</param>
        /// <param name="v1">V1.</param>
        /// <param name="v2">V2.</param>
        /// <param name="v3">V3.</param>
        public static bool PointInTriangle(Vector3 point, Vector3 v1, Vector3 v2, Vector3 v3)
        {
            var b1 = Sign(point, v1, v2) < 0.0f;
            var b2 = Sign(point, v2, v3) < 0.0f;
            var b3 = Sign(point, v3, v1) < 0.0f;

            // Inside when all three signs agree, so either winding works; an exact zero counts as
            // non-negative.
            return ((b1 == b2) && (b2 == b3));
        }
        /// <summary>
        /// 3次補完
        /// </summary>
        /// <returns>The interpolate.</returns>
        /// <param name="y0">Y0.</param>
        /// <param name="y1">Y1.</param>
        /// <param name="y2">Y2</param>
        /// <param name="y3">Y3.</param>
        /// <param name="mu">Mu.</param>
        private static float CubicInterpolate(
        float y0,float y1,
        float y2,float y3,
        float mu)
        {
            float a,b,c,d;
            float mu2 = mu * mu;

            // The curve passes through y1 at mu 0 and y2 at mu 1; y0 and y3 only shape it.
            a = y3-y2-y0+y1;
            b = y0-y1-a;
            c = y2-y0;
            d = y1;

            return a*mu*mu2+b*mu2+c*mu+d;
        }
        /// <summary>
		/// Catmulls the interpolate.
		/// </summary>
		/// <returns>The interpolate.</returns>
		/// <param name="y0">Y0.</param>
		/// <param name="y1">Y1.</param>
		/// <param name="y2">Y2.</param>
		/// <param name="y3">Y3.</param>
		/// <param name="mu">Mu.</param>
		private static float CubicCatmullInterpolate(
        float y0,float y1,
        float y2,float y3,
        float mu)
        {
            float a,b,c,d;
            float mu2 = mu*mu;
            
            // Catmull-Rom coefficients; for 0,1,2,3 at mu 0.5, a and b vanish and the result is
            // 1.5.
            a = -0.5f*y0 + 1.5f*y1 - 1.5f*y2 + 0.5f*y3;
            b = y0 - 2.5f*y1 + 2.0f*y2 - 0.5f*y3;
            c = -0.5f*y0 + 0.5f*y2;
            d = y1;
            
            return a*mu*mu2+b*mu2+c*mu+d;
        }
    }
}
