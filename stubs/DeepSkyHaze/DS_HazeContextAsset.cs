// Stand-in for DeepSky Haze (DeepSky.Haze): DS_HazeContextAsset, a haze context saved as an asset.
// The game only passes these assets to a view, so the stand-in holds nothing of its own.
using UnityEngine;

namespace DeepSky.Haze
{
    public class DS_HazeContextAsset : ScriptableObject
    {
    }
}
