/*
 * Sets its GameObject active or inactive in Awake from the serialized m_active flag.
 */
using UnityEngine;

public class SetActiveOnAwake : MonoBehaviour
{
    [SerializeField]
    bool m_active;

    void Awake()
    {
        gameObject.SetActive(m_active);
    }
}
