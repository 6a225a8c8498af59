/*
 * Takes a Rigidbody's starting drag and angular drag in Start, then rewrites them on each managed
 * update, scaled by dragAmount. Pickups that are not on the back get the scaled values set at
 * once, times ADSMultiplier while the weapon aims down sights. Objects without a Pickup ease
 * toward the scaled values. Pickups not marked shouldNotBeCulled skip base registration, and
 * simplified players are skipped every update.
 */
using UnityEngine;

public class DragHandler : ManagedUpdateObject
{
	public float Drag
	{
		get
		{
			return this.drag;
		}
	}

	public float AngularDrag
	{
		get
		{
			return this.angularDrag;
		}
	}

	public Rigidbody Rig
	{
		get
		{
			return this.rig;
		}
	}

	public Pickup Pickup
	{
		get
		{
			return this.pickup;
		}
	}

	public global::Weapon Weapon
	{
		get
		{
			return this.weapon;
		}
	}

	protected override void Start()
	{
		this.rig = base.GetComponent<Rigidbody>();
		this.pickup = base.GetComponent<Pickup>();
		if (!this.pickup)
		{
			this.player = base.transform.root.GetComponent<Player>();
			if (this.player)
			{
				this.hasPlayer = true;
			}
		}
		if (this.rig)
		{
			// The rigidbody's own drag at Start is the base, so dragAmount always scales from it,
			// not from the current drag.
			this.drag = this.rig.drag;
			this.angularDrag = this.rig.angularDrag;
		}
		this.weapon = base.GetComponent<global::Weapon>();
		// Start and OnDestroy use the same test, so the base registration and unregistration
		// always come in pairs.
		if (this.pickup && !this.pickup.shouldNotBeCulled)
		{
			return;
		}
		base.Start();
	}

	protected override void OnDestroy()
	{
		if (this.pickup && !this.pickup.shouldNotBeCulled)
		{
			return;
		}
		base.OnDestroy();
	}

	public override void ManagedUpdate()
	{
		if (this.hasPlayer && this.player.isSimplified)
		{
			return;
		}
		if (this.pickup && !this.pickup.onBack)
		{
			if (this.rig == null)
			{
				this.rig = base.gameObject.GetComponent<Rigidbody>();
			}
			float multiplier = 1f;
			if (this.weapon && this.weapon.isADS)
			{
				multiplier = this.ADSMultiplier;
			}
			this.rig.drag = this.drag * this.dragAmount * multiplier;
			this.rig.angularDrag = this.angularDrag * this.dragAmount * multiplier;
			return;
		}
		if (!this.pickup)
		{
			if (!this.rig)
			{
				return;
			}
			// Lerping at deltaTime times 20 closes about a third of the gap per frame at 60 fps.
			this.rig.drag = Mathf.Lerp(this.rig.drag, this.drag * this.dragAmount, Time.deltaTime * 20f);
			this.rig.angularDrag = Mathf.Lerp(this.rig.angularDrag, this.angularDrag * this.dragAmount, Time.deltaTime * 20f);
		}
	}

	private float drag;

	private float angularDrag;

	private Rigidbody rig;

	private Pickup pickup;

	private global::Weapon weapon;

	private Player player;

	private bool hasPlayer;

	public float dragAmount = 1f;

	public float ADSMultiplier = 1f;
}
