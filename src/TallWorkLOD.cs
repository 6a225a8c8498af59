/*
 * Each frame binds one pre-rendered colour view and its depth view, chosen by the horizontal angle
 * from the local player's camera to this object, and snaps this object's rotation to that view's
 * angle.
 */
using UnityEngine;

public class TallWorkLOD : MonoBehaviour
{

    MeshRenderer meshRenderer;
    Material mat;
    public Texture2D[] LODs;
    public Texture2D[] DepthLODs;

    void Awake()
    {
        meshRenderer = GetComponentInChildren<MeshRenderer>();
        mat = meshRenderer.material;
    }

    public float AnglePerLOD{
        get { return 1f / LODs.Length * 360;}
    }

    void Update()
    {
        //Only run in game, and if the player is in a match
        Player player = Player.localPlayer;
        if (player == null)
            return;

        //Get direction to face
        Quaternion lookRotation = Quaternion.LookRotation(transform.position - player.m_playerCamera.transform.position, Vector3.up);
        // With 16 LODs, a yaw of 100 degrees gives index floor(100 / 22.5) = 4 and a rotation of
        // 90; DepthLODs needs as many entries as LODs.
        int index = Mathf.FloorToInt(lookRotation.eulerAngles.y / AnglePerLOD);

        Texture2D vatToBind = LODs[index];
        Texture2D depthToBind = DepthLODs[index];
        transform.rotation = Quaternion.Euler(0, index * AnglePerLOD, 0);
        mat.SetTexture("_MainTex", vatToBind);
        mat.SetTexture("_DepthTex", depthToBind);
    }
}
