namespace NordeTix
{
    public static class Interpolation
    {
        /// <summary>
        /// The quadratic Bezier value at t, with p1 as the control point.
        /// </summary>
        public static float BezierQuadratic(float p0, float p1, float p2, float t)
        {
            float u = 1f - t;
            return u * u * p0 + 2f * u * t * p1 + t * t * p2;
        }
    }
}
