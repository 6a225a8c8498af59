/*
 * Drops explosion effects onto terrain around the local player. Each step picks a random direction
 * in the camera's forward half and a distance within the range, casts down from m_castHeight above
 * the torso, and plays an effect where the ray hits Terrain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VisualRedZone : MonoBehaviour
{

    public float m_nrOfExplosions = 10;
    public float m_duration = 1;
    public float m_castHeight = 100;
    public float m_minRndDist = 3;
    public float m_maxRndDist = 30;
    public float m_rndTime = 0.5f;

    private Camera m_camera;
    // Use this for initialization
    void Start ()
    {
        
    }

    IEnumerator SpawnExplosion()
    {
        m_camera = Player.localPlayer.m_playerCamera.GetComponent<Camera>();
        Vector3 playerPos = Player.localPlayer.GetComponentInChildren<Torso>().transform.position;

        Vector3 explPos = playerPos;
        explPos += Vector3.up * m_castHeight;

        int spawnedExplos = 0;

        while (spawnedExplos < m_nrOfExplosions)
        {
            RaycastHit hit;
            Vector3 randDir = Random.insideUnitCircle.normalized;

            // Moves the circle's y into z for a flat direction. Making z non-negative keeps it in
            // the camera's forward half after TransformDirection.
            randDir.z = randDir.y;
            randDir.y = 0;

            if (randDir.z < 0)
            {
                randDir.z *= -1;
            }

            randDir = m_camera.transform.TransformDirection(randDir);
            randDir.Normalize();

            Debug.Log("RandDir " + randDir);

            int layerMask = LayerMask.GetMask("Terrain");
            randDir *= Random.Range(m_minRndDist, m_maxRndDist);

            Ray ray = new Ray(explPos + randDir, Vector3.down);
            Debug.Log("randdir " + randDir);

            // Only hits count toward m_nrOfExplosions. A miss just waits and retries, so the loop
            // runs until enough hits land.
            if (Physics.Raycast(ray, out hit, 1000, layerMask))
            {
                ParticlePlayer.PlayEffect(7, hit.point, Vector3.up);

                spawnedExplos++;
            }

            // With defaults the base wait is 1/10 = 0.1 s. The jitter is clamped to 0..1, so
            // negative draws add nothing and waits fall between 0.1 and 0.6 s of real time,
            // regardless of timeScale.
            yield return new WaitForSecondsRealtime((m_duration / m_nrOfExplosions) + Mathf.Clamp(Random.Range(-m_rndTime, m_rndTime), 0, 1));
        }
    }
}
