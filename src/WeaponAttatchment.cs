/*
 * Turns a loose pickup into a mounted weapon attachment. Attatch removes its Pickup and Rigidbody,
 * then parents it to the slot transform with zero local offset, no rotation and
 * attatchedLocalScale. It switches the listed local-only objects and scripts, asks the root Gun to
 * rescan its attachments, and restores the root body's centre of mass.
 */
using UnityEngine;

public class WeaponAttatchment : MonoBehaviour {

    public TABGWeapon.AttatchSlot m_attatchSlot;
    public Vector3 attatchedLocalScale = Vector3.one;

    private Pickup m_pickup;
    private Rigidbody m_rigidbody;
    
    void Awake()
    {
        m_pickup = GetComponent<Pickup>();
        m_rigidbody = GetComponent<Rigidbody>();
    }

    [SerializeField]
    private GameObject[] onlyLocalActive = new GameObject[0];
    [SerializeField]
    private MonoBehaviour[] onlyLocalActiveScripts = new MonoBehaviour[0];


    public void Attatch(Transform parent, bool active = false)
    {
        Destroy(m_pickup);
        Destroy(m_rigidbody);

        // The root body's centre of mass is saved before reparenting and written back at the end,
        // so adding this object under the body leaves the centre as it was.
        Rigidbody rb = parent.root.GetComponent<Rigidbody>();
        Vector3 cOfM = Vector3.zero;
        if (rb)
            cOfM = rb.centerOfMass;

        this.transform.parent = parent;
        this.transform.localPosition = Vector3.zero;
        this.transform.localRotation = Quaternion.identity;

        this.transform.localScale = attatchedLocalScale;

        // With the default active = false, every listed object and script is switched off.
        for (int i = 0; i < onlyLocalActive.Length; i++)
        {
            onlyLocalActive[i].SetActive(active);
        }
        for (int i = 0; i < onlyLocalActiveScripts.Length; i++)
        {
            onlyLocalActiveScripts[i].enabled = active;
        }

        Gun gun = this.transform.root.GetComponent<Gun>();
        if (gun)
        {
            gun.LookForAttachments();
        }

        if(rb)
        rb.centerOfMass = cOfM;
    }

}
