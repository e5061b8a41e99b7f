/// <summary>Small math helpers.</summary>
public static class TkMath
{
    public static int Min(int a, int b)
    {
        return a < b ? a : b;
    }

    public static int Clamp(int v, int min, int max)
    {
        return v < min ? min : v > max ? max : v;
    }

    public static void MaxIt(ref int v, int x)
    {
        if (x > v)
        {
            v = x;
        }
    }

    /// <summary>a / b, or 0 when b is 0.</summary>
    public static float Div(float a, float b)
    {
        return b == 0 ? 0 : a / b;
    }
}
