using System.Collections;
using UnityEngine;

public class ThrowableIconGenerator : IconGenerator
{
    /// <summary>
    /// Runs automatically on play: all parrot icons are generated as soon as the scene starts.
    /// </summary>
    IEnumerator Start()
    {
        yield return GenerateIcons();
    }

    IEnumerator GenerateIcons()
    {
        DatabaseEntry[] items = EquipableDatabase.GetItemsOfType(EquipableType.Parrot);


        for (int i = 0; i < items.Length; i++)
        {
            // Each item is spawned at the origin, so the camera must already be framed on that
            // point.
            var spawnedItem = GameObject.Instantiate(items[i].gameObject, Vector3.zero, Quaternion.identity);

            // Skip 1 frame, so the gameObject updates it's data, for example - Viper's color change
            yield return null;

            TakePhoto(items[i].itemID, IconDirectory.Parrot);
            // Destroy is deferred to the end of the frame, while the photo is rendered
            // synchronously, so each item is captured alone.
            Destroy(spawnedItem);
        }
    }
}
