/*
 * Switches the ParticleSystemForceField on the same object between two gravity-and-drag presets
 * through Setttings1 and Setttings2; both need Start to have found the field first.
 */
using UnityEngine;
using UnityEngine.Events;

public class ParticleForceFieldToggleSettings : MonoBehaviour
{
    public float grav1;

    public float grav2;

    public float drag1;

    public float drag2;

    private ParticleSystemForceField f;

    private void Start()
    {
        f = GetComponent<ParticleSystemForceField>();
    }

    public void Setttings1()
    {
        f.gravity = grav1;
        f.drag = drag1;
    }

    public void Setttings2()
    {
        f.gravity = grav2;
        f.drag = drag2;
    }
}
