using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class TextureEditor : MonoBehaviour
{
    public TextureEditor()
    {
    }
}
