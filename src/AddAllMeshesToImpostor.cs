/*
 * On Start, gives the AmplifyImpostor on this object every MeshRenderer found on it and its
 * children.
 */
using AmplifyImpostors;
using UnityEngine;

public class AddAllMeshesToImpostor : MonoBehaviour
{
    AmplifyImpostor impostor;

    void Start()
    {
        impostor = GetComponent<AmplifyImpostor>();
        impostor.Renderers = GetComponentsInChildren<MeshRenderer>();
    }
}
