/*
 * Keeps one child instance of m_pref alive while this object is enabled: spawned here on enable,
 * destroyed on disable.
 */
using UnityEngine;

public class SpawnPrefabOnEnable : MonoBehaviour
{
    public GameObject m_pref;

    private GameObject m_ref;

    private void OnEnable()
    {
        // Unity's null check also treats a destroyed instance as null, so a new one is made after
        // that.
        if (m_ref == null)
        {
            m_ref = Instantiate(m_pref, transform.transform.position, transform.rotation, transform);
            Debug.Log("Spawn");
        }
    }
    private void OnDisable()
    {
        if (m_ref != null)
        {
            Destroy(m_ref);
            Debug.Log("Remove");
        }
    }


}
