/*
 * Makes a rock deliver a message through a chat bubble. Init stores the text, arms the rock and
 * spawns the chosen parrot item as a child. The bubble appears when Collision is called or once
 * m_preptime has passed, whichever comes first, and it appears only once.
 */
using UnityEngine;

public class TalkingRock : MonoBehaviour
{
    public GameObject m_chatPopup;

    private float m_preptime = 5f;
    float m_counter = 0;

    string m_text;
    bool m_aboutToPop = false;

    ParticleSystem m_particle;

    private void Awake()
    {
        m_particle = GetComponentInChildren<ParticleSystem>(true);
    }

    public void Init(string text, string parrotItemID)
    {
        m_text = text;
        m_aboutToPop = true;

        Object.Instantiate(EquipableDatabase.GetItem(parrotItemID, EquipableType.Parrot), transform);

    }

    void Update()
    {
        // The counter runs from creation, not from Init; e.g. Init at 2 seconds still pops at
        // about 5 seconds.
        m_counter += Time.deltaTime;

        if (m_counter > m_preptime && m_aboutToPop == true)
        {
            SpawnChat(Vector3.up);
        }
    }

    public void Collision(Vector3 normal)
    {
        if (m_aboutToPop == true)
        {
            SpawnChat(normal);
        }
    }

    void SpawnChat(Vector3 collisionNormal)
    {
        // The instance replaces the prefab reference in m_chatPopup; clearing m_aboutToPop right
        // after stops this from running again.
        m_chatPopup = Instantiate(m_chatPopup, transform.position + new Vector3(0f, 1f, 0), Quaternion.identity);
        m_aboutToPop = false;
        TABGChatPopup popup = m_chatPopup.GetComponent<TABGChatPopup>();
        popup.NewMessage(m_text);

        FollowTransform follower = m_chatPopup.GetComponent<FollowTransform>();
        follower.target = transform;
        follower.offset = Vector3.up *0.75f;

        // The rock removes itself 5 seconds after the bubble appears.
        Destroy(gameObject,5f);

        //Particle

        m_particle.transform.rotation = Quaternion.LookRotation(collisionNormal);
        // The particle is aimed along the given normal before it is enabled; the timed path in
        // Update passes Vector3.up.
        m_particle.gameObject.SetActive(true);

        popup.talkEvent = "event:/Player/ParrotTalk";
    }
}
