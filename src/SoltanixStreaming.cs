/*
 * Scene singleton that initialises three separate chunk grids with the same map size on Awake.
 * Every frame it updates all three with the position of the local player's camera, or of a camera
 * set through SetNewCamera. ResetStream leaves all loaded chunks in all three grids.
 */
using UnityEngine;

public class SoltanixStreaming : MonoBehaviour
{
    public static SoltanixStreaming instance;

    public int mapSize = 2048;

    public SoltanixChunker worldChunks;
    public SoltanixChunker midChunks;
    public SoltanixChunker propChunks;

    Transform playerCam;

    public System.Action<bool> toggleChunkAction;

    private void Awake()
    {
        // Each Awake overwrites instance, so the most recently awakened object is the one
        // referenced.
        instance = this;

        worldChunks.Init(mapSize);
        midChunks.Init(mapSize);
        propChunks.Init(mapSize);
    }

    public void SetNewCamera(Transform cam)
    {
        playerCam = cam;
    }

    private void Update()
    {
        //If we have no camera try to find one
        if (playerCam == null)
        {
            //If we have no player return
            if (Player.localPlayer == null)
            {
                return;
            }

            // The found camera is kept until it is destroyed or replaced, so this lookup only
            // repeats while none is held.
            playerCam = Player.localPlayer.m_playerCamera.transform;

            if (playerCam == null)
                return;
        }

        worldChunks.ChunkUpdate(playerCam.transform.position);
        propChunks.ChunkUpdate(playerCam.transform.position);
        midChunks.ChunkUpdate(playerCam.transform.position);
    }

    public void ResetStream()
    {
        worldChunks.Reset();
        propChunks.Reset();
        midChunks.Reset();
    }
}
