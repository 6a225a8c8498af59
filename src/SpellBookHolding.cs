/*
 * Drives a held spell book's visuals. The cooldown's ready action opens the book and plays a
 * sound, and the Gun's shoot action closes it. Each frame a ring arc shows cooldown progress, and
 * a particle system plays only while the cooldown is full and the holder aims down sights. ReColor
 * applies the configured materials, icon and colors.
 */
using UnityEngine;
using Shapes;

public class SpellBookHolding : MonoBehaviour
{
    public Sprite icon;
    public Material coverMat;
    public Material pageMat;
    public Color partColor;
    public Color iconColor;
    [Space(20)] 
    public MeshRenderer[] bookRends;
    public SpriteRenderer iconRenderer1;
    public SpriteRenderer iconRenderer2;
    public ParticleSystem part;
    public ParticleSystem[] parts;
    public Animator anim;

    public Transform mirrorTransform;

    private HoldableObject holding;
    GunCooldown cd;
    

    public SpriteRenderer sprite;
    public Disc ring;
    public Disc bgRing;
    // Start is called before the first frame update
    void Start()
    {
        holding = GetComponentInParent<HoldableObject>();
        
        // When the object isn't held, the script disables itself and registers no actions, so
        // Update never runs.
        if (!holding.isHeld)
        {
            enabled = false;
            return;
        }

        cd = GetComponent<GunCooldown>();
        cd.readyAction += Ready;
        GetComponent<Gun>().AddShootAction(Shoot);

        if(holding.isOffhand && mirrorTransform)
		{
            var s = mirrorTransform.localScale;
            // Negating x mirrors the book for an offhand hold.
            s.x *= -1f;
            mirrorTransform.localScale = s;
        }
    }

    void ReColor()
    {

        Material[] mats = new Material[2];
        mats[0] = pageMat;
        mats[1] = coverMat;
        for (int i = 0; i < bookRends.Length; i++)
        {
            // Page material goes in slot 0 and cover in slot 1; sharedMaterials assigns them
            // without per-renderer copies.
            bookRends[i].sharedMaterials = mats;
        }

        iconRenderer1.sprite = icon;
        iconRenderer1.color = iconColor;
        iconRenderer2.sprite = icon;
        // Multiplying by 5 pushes values above 1, alpha included; e.g. (0.2,0.1,0.4,1) becomes
        // (1,0.5,2,5).
        iconRenderer2.color = partColor * 5f;
        part.startColor = partColor * 1.5f;
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].startColor = partColor;
        }

        ring.Color = iconRenderer1.color;
        Color c = ring.Color;
        // The background ring reuses the icon color at 30% alpha, e.g. alpha 1 becomes 0.3.
        c.a *= 0.3f;
        bgRing.Color = c;
        sprite.color = ring.Color;
    }

    // Update is called once per frame
    void Update()
    {
        // Progress maps to the arc's end angle; e.g. 0.5 gives π, a half circle.
        ring.AngRadiansEnd = cd.prog * Mathf.PI * 2f;

        if (cd.prog >= 1 && holding.m_player.input.IsADS)
        {
        if (!part.isPlaying)
            {
                part.Play();
            }
        }
        else
        {
            if (part.isPlaying)
            {
                part.Stop();
            }
        }
    }
    void Shoot()
    {
        anim.Play("SpellBookClose");
    }

    void Ready()
    {
        anim.Play("SpellBookOpen");
        // Attached one-shot so the sound follows this object.
        FMODUnity.RuntimeManager.PlayOneShotAttached("{c27581fc-5ca3-4dfd-9363-6c02fdf311d8}", gameObject);
    }
}
