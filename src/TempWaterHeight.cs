/*
 * While enabled, sets the map's current water height to this object's height and marks the ocean
 * water as overridden; disabling resets the height and clears the flag. Each step is skipped when
 * no MapSettings instance exists.
 */
using UnityEngine;

public class TempWaterHeight : MonoBehaviour
{
    private void OnDisable() {
        if(MapSettings.instance) {
            MapSettings.ResetWaterHeight();
            MapSettings.instance.overRideOceanWater = false;
        }
    }

    /// <summary>
    /// Start repeats the OnEnable assignment, so the override still applies if the instance first
    /// appeared between the two calls.
    /// </summary>
    private void Start() {
        if(MapSettings.instance) {
            MapSettings.currentWaterHeight = transform.position.y;
            MapSettings.instance.overRideOceanWater = true;
        }
    }

    private void OnEnable() {
        if(MapSettings.instance) {
            MapSettings.currentWaterHeight = transform.position.y;
            MapSettings.instance.overRideOceanWater = true;
        }
    }
}
