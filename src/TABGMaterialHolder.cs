/*
 * Holds one serialized material reference and has no behaviour.
 */
using Shapes;
using UnityEngine;

public class TABGMaterialHolder : MonoBehaviour
{
    [SerializeField] private Material m_CommonRarityMaterial;
}
