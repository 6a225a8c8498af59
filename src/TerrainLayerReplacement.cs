/*
 * Serializable pair that says whether to swap a terrain layer slot and which TerrainLayer to put
 * there. TerrainFixer.FixTextures reads it by index.
 */
using UnityEngine;
[System.Serializable]
public class TerrainLayerReplacement
{
    public bool replace;
    public TerrainLayer layer;
}
