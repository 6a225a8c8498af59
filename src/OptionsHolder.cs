/// <summary>
/// Graphics options read by the camera effects. AO 0 means ambient occlusion on.
/// </summary>
public static class OptionsHolder
{
    public static int AO;
}
