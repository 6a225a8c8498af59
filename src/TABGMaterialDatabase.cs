/*
 * An asset holding the game's shared materials: the Deception mode colours, one per colour index.
 * It is loaded on first use from Resources and then cached in a static field.
 */
using UnityEngine;

[CreateAssetMenu]
public class TABGMaterialDatabase : ScriptableObject
{
    [SerializeField]
    private Material[] m_DeceptionMaterials = new Material[0];

    private static TABGMaterialDatabase instance;

    public static TABGMaterialDatabase Instance
    {
        get
        {
            if (!instance)
            {
                // Looks for an asset named TABGMaterialDatabase in a Resources folder.
                instance = (TABGMaterialDatabase)Resources.Load("TABGMaterialDatabase");
            }
            return instance;
        }
    }

    public Material GetDeceptionMaterial(int colour)
    {
        return m_DeceptionMaterials[colour];
    }
}
