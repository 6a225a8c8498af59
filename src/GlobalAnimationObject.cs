using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Central FixedUpdate loop for AnimationObject instances, so a single Unity callback drives all of
/// them.
/// </summary>
public class GlobalAnimationObject : MonoBehaviour
{
    private List<AnimationObject> m_animationObjects = new List<AnimationObject>();
    private static GlobalAnimationObject m_instance;
    public static GlobalAnimationObject Instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        // The last object to wake becomes the instance; OnDestroy only clears it if it is still
        // this object.
        m_instance = this;
    }

    void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    void FixedUpdate()
    {
        // Uses an index loop over the live list, so adding or removing entries during the loop
        // shifts which items run this step.
        for (int i = 0; i < m_animationObjects.Count; i++)
        {
            m_animationObjects[i].ManagedFixedUpdate();
        }
    }

    public void Add(AnimationObject handler)
    {
        m_animationObjects.Add(handler);
    }

    public void Remove(AnimationObject handler)
    {
        m_animationObjects.Remove(handler);
    }
}
