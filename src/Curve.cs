/// <summary>
/// Catmull-Rom spline value: p_p1 at p_t 0, p_p2 at p_t 1, curved by neighbours p_p0 and p_p3.
/// </summary>
public static class Curve
{
    public static float CatmullRom(float p_p0, float p_p1, float p_p2, float p_p3, float p_t)
    {
        return 0.5f * (2f * p_p1 + (p_p2 - p_p0) * p_t
            + (2f * p_p0 - 5f * p_p1 + 4f * p_p2 - p_p3) * p_t * p_t
            + (3f * p_p1 - p_p0 - 3f * p_p2 + p_p3) * p_t * p_t * p_t);
    }
}
