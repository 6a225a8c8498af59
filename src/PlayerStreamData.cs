/*
 * Copies the position fields of the Streamer on the object named Terrain_LOD0_Streamer every
 * LateUpdate; Start or LateUpdate throws if that object or component is missing.
 */
using UnityEngine;

public class PlayerStreamData : MonoBehaviour
{
    private Streamer m_terrainLOD0Streamer;

    public int PositionX = 0;
    public int PositionY = 0;
    public int PositionZ = 0;

    void Start()
    {
        m_terrainLOD0Streamer = GameObject.Find("Terrain_LOD0_Streamer").GetComponent<Streamer>();
    }


    void LateUpdate()
    {
        PositionX = m_terrainLOD0Streamer.PositionX;
        PositionY = m_terrainLOD0Streamer.PositionY;
        PositionZ = m_terrainLOD0Streamer.PositionZ;
    }
}
