using System;

/// <summary>
/// One stat line of a blessing tooltip: specificText replaces the amount and value when set, and
/// isPositive picks the line's colour.
/// </summary>
[Serializable]
public class CurseStatDescription
{
    public bool isPositive;

    public string specificText;

    public string amount;

    public string value;
}
