/*
 * Gives global access to the UIMessageBox found among this object's children. The lookup happens
 * before the base singleton Awake runs.
 */
using Landfall.Network;
using UnityEngine;

public class GlobalCanvasSingleton : Singleton<GlobalCanvasSingleton>
{
    UIMessageBox       m_uiMessageBox;
    public UIMessageBox UIMessageBox { get { return m_uiMessageBox; } }

    protected override void Awake()
    {
        m_uiMessageBox = GetComponentInChildren<UIMessageBox>();

        base.Awake();
    }
}
