/// <summary>
/// A named value that Player.SaveFloat and Player.LoadFloat keep per player.
/// </summary>
public class SavedFloat
{
    public string floatName;

    public float value;

    public SavedFloat(string floatName, float value)
    {
        this.floatName = floatName;
        this.value = value;
    }
}
