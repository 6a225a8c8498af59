/*
 * Cycles through a set of objects, keeping one active at a time and showing its name in a UI text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraSwitch : MonoBehaviour 
{
    public GameObject[] objects;

    public Text text;

    private int m_CurrentActiveObject;

    void OnEnable()
    {
        // OnEnable only refreshes the label; it does not change which object is active.
        text.text = objects[m_CurrentActiveObject].name;
    }

    public void NextCamera()
    {
        // Wraps to the start after the last object, so with 3 objects index 2 moves to 0.
        int nextActiveObject = m_CurrentActiveObject + 1 >= objects.Length ? 0 : m_CurrentActiveObject + 1;

        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(i == nextActiveObject);
        }

        m_CurrentActiveObject = nextActiveObject;
        text.text = objects[m_CurrentActiveObject].name;
    }
}
