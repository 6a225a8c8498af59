/*
 * Holds a child camera that starts hidden and is shown by Init. GoToPodium moves that camera to
 * the podium transform's position and rotation. Awake throws when no child camera exists, so Init
 * and GoToPodium can rely on m_Camera.
 */
using UnityEngine;

public class BattleCameraTAG : MonoBehaviour
{
    [SerializeField]
    private Transform m_PodiumPosition;
    private Camera m_Camera;

    private void Awake()
    {
        m_Camera = GetComponentInChildren<Camera>();
        if(m_Camera == null)
        {
            throw new System.Exception("Cant find camera for battlecam");
        }
        m_Camera.gameObject.SetActive(false);
    }

    public void Init()
    {
        m_Camera.gameObject.SetActive(true);
    }

    public void GoToPodium()
    {
        m_Camera.transform.position = m_PodiumPosition.position;
        m_Camera.transform.rotation = m_PodiumPosition.rotation;
    }
}
