/// <summary>
/// Implementers return their item identifier as a string through GetItemID.
/// </summary>
public interface IPlayfabGearItem
{
    string GetItemID();
}
