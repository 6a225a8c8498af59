using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a static instance accessor and a DragHandler list; no update loop is defined here.
/// </summary>
public class GlobalDragHandler : MonoBehaviour
{
    private List<DragHandler> m_dragHandlers = new List<DragHandler>();
    private static GlobalDragHandler m_instance;
    public static GlobalDragHandler Instance
    {
        get { return m_instance; }
    }
}
