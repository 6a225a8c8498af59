using UnityEngine;

/// <summary>
/// Moves a held object onto the layer of a situation and back: while the holder sits, onto the
/// seated layer, so it does not collide with the vehicle.
/// </summary>
public class SetRigidbodySettings : MonoBehaviour
{
    public enum Situation
    {
        Sitting
    }

    /// <summary>
    /// Layer per situation, indexed by Situation.
    /// </summary>
    public int[] situationLayers = new int[] { 21 };

    private Transform[] objects;

    private int[] startLayers;

    public void SetRigidbodyLayers(Situation situation, bool state)
    {
        if (state)
        {
            objects = GetComponentsInChildren<Transform>(true);
            startLayers = new int[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                startLayers[i] = objects[i].gameObject.layer;
                objects[i].gameObject.layer = situationLayers[(int)situation];
            }
        }
        else if (objects != null)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                objects[i].gameObject.layer = startLayers[i];
            }
        }
    }
}
