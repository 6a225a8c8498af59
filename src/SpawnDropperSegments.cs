/*
 * Builds a chain of m_nrOfSegments segments trailing behind the DropperBaseTag base, using the
 * WormSegment found under the base as the template. Each segment sits m_floatDistance further
 * back, copies the base rotation and becomes a child of the base. Every segment after the first
 * has its FollowUpNormal target set to the previous one's.
 */
using UnityEngine;

public class SpawnDropperSegments : MonoBehaviour
{
    public int m_nrOfSegments = 10;
    public float m_floatDistance = 25f;

    /// <summary>
    /// A scene object under the base, not a prefab asset; index 5 reuses it directly.
    /// </summary>
    private GameObject m_prefSegment;
    private GameObject[] m_segments;

    private Transform m_base;

    /// <summary>
    /// Built in Awake so the chain exists before other scripts' Start methods run.
    /// </summary>
    private void Awake()
    {
        m_base = GetComponentInChildren<DropperBaseTag>().transform;
        m_prefSegment = m_base.GetComponentInChildren<WormSegment>().gameObject;

        SpawnSegments();
    }

    private void RemoveChair()
	{

	}

    private void SpawnSegments()
    {
        m_segments = new GameObject[m_nrOfSegments];

        for (int i = 0; i < m_nrOfSegments; i++)
		{
			GameObject g;
			// Copies lose their Seat, while index 5 is the original and keeps its Seat. With fewer
			// than six segments, the original is never moved and stays alongside the copies.
			if (i != 5)
			{
				g = Instantiate(m_prefSegment);
				// Destroy takes effect at the end of the frame.
				Destroy(g.GetComponentInChildren<Seat>());
			}
			else
			{
				g = m_prefSegment;
			}
            
            m_segments[i] = g;
            // Example: with a distance of 25, segment 3 sits 75 units behind the base along its
            // forward axis.
            g.transform.position = m_base.transform.position + m_base.transform.forward * m_floatDistance * -1f * i;
            g.transform.rotation = m_base.transform.rotation;
            g.transform.parent = m_base;

            if (i != 0)
			{
				// Passing true finds FollowUpNormal even on inactive objects.
				g.GetComponentInChildren<FollowUpNormal>(true).target = m_segments[i - 1].GetComponentInChildren<FollowUpNormal>(true).transform;
			}

			if (i == 0)
			{
				// Only the first segment hides its first child.
				g.transform.GetChild(0).gameObject.SetActive(false);
			}
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
