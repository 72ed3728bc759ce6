/// <summary>
/// Turns the scene's BlurScreen on or off through its static Activate.
/// </summary>
public static class BlurSystem
{
    public static void BlurScreen(BlurMode p_mode)
    {
        global::BlurScreen.Activate(true);
    }

    public static void BlurStop()
    {
        global::BlurScreen.Activate(false);
    }
}
