/*
 * Charges a blessing on the player's gun over chargeUpTime seconds and holds that gun from
 * shooting while it charges. StartCharging resets the state, and LateUpdate does the work. It
 * picks the right weapon, or else the left one, and passes that side to the bullet blessings and
 * the shoot action. It also plays the charge particles and keeps the particle parent on the gun's
 * shoot position while time adds up. In a network match only the local player's copy finishes, by
 * sending an int through the sync watcher; offline, DoEvent runs at once. Shoot stops the done
 * particles.
 */
using Landfall.Network;
using UnityEngine;
using UnityEngine.Events;

public class Blessing_WeaponChargeUp : MonoBehaviour
{
	private bool isCharging;

	private bool isCharged;

	private float chargeAmount;

	public float chargeUpTime;

	private Gun currentWeapon;

	public UnityEvent doneEvent;

	private WeaponHandler wh;

	private Player p;

	private ProjectileSyncWatcher syncer;

	public ParticleSystem[] chargeParts;

	public ParticleSystem[] doneParts;
	public GameObject particleParent;

	private Transform partTarget;

	public Blessing_AddObjectToBullet toBullet;

	public Blessing_AddObjectToBulletHit toBulletHit;

	public PlayerShootAction shootAction;
	public int syncID = 1;

	private bool wasCharing;

    public UnityEvent startChargeEvent;
	public UnityEvent stopChargeEvent;
	private LeftRight leftRightAllowed;

	private void Start()
	{
		wh = GetComponentInParent<WeaponHandler>();
		p = GetComponentInParent<Player>();
		syncer = GetComponent<ProjectileSyncWatcher>();
	}

	public void StartCharging()
	{
		isCharging = true;
		isCharged = false;
		chargeAmount = 0f;
		currentWeapon = null;
	}

	private void FinishCharge()
	{
		if (PhotonServerConnector.IsNetworkMatch)
		{
			if (p == Player.localPlayer)
			{
				syncer.CallDoStuffWithInt(1);
				isCharged = true;
				isCharging = false;
				chargeAmount = 0f;
			}
		}
		else
		{
			DoEvent();
		}
	}

	public void DoEvent()
	{
		doneEvent.Invoke();
		isCharged = true;
		isCharging = false;
		chargeAmount = 0f;
		for (int i = 0; i < doneParts.Length; i++)
		{
			doneParts[i].Play();
		}
	}

	public void Shoot()
	{
		for (int i = 0; i < doneParts.Length; i++)
		{
			doneParts[i].Stop();
		}
		if (currentWeapon && isCharged)
		{
			currentWeapon.DontShootFor(0.3f);
		}
		isCharged = false;
	}

	private void LateUpdate()
	{
		if (!isCharging && !isCharged)
		{
			return;
		}
		// StartCharging clears currentWeapon, and a destroyed gun also tests as missing, so the
		// weapon is looked up again here.
		if (!currentWeapon)
		{
			for (int i = 0; i < doneParts.Length; i++)
			{
				doneParts[i].Stop();
			}
			for (int j = 0; j < chargeParts.Length; j++)
			{
				chargeParts[j].Stop();
			}
			if (wh.rightWeapon)
			{
				currentWeapon = wh.rightWeapon.GetComponent<Gun>();
				leftRightAllowed = LeftRight.Right;
			}
			// The left weapon is used only when the right slot has no Gun.
			if(!currentWeapon && wh.leftWeapon)
            {
				currentWeapon = wh.leftWeapon.GetComponent<Gun>();
				leftRightAllowed = LeftRight.Left;
            }
			if (currentWeapon)
			{
				if((bool)toBullet)
                {
					toBullet.leftRightAllowed = leftRightAllowed;
                }
				if (toBulletHit)
				{
					toBulletHit.leftRightAllowed = leftRightAllowed;
				}
				if (shootAction)
				{
					shootAction.leftRightAllowed = leftRightAllowed;
				}

				partTarget = currentWeapon.GetComponentInChildren<ShootPosition>().transform;
				// If the charge was already complete when the weapon was picked up again, only the
				// done particles are replayed and the charge does not restart.
				if (!isCharged)
				{
					chargeAmount = 0f;
					for (int k = 0; k < chargeParts.Length; k++)
					{
						chargeParts[k].Play();
					}
					startChargeEvent.Invoke();
					wasCharing	= true;
					// The gun is held back for the whole charge time, counted from the moment it
					// is picked up.
					currentWeapon.DontShootFor(chargeUpTime);
				}
				else
				{
					for (int l = 0; l < doneParts.Length; l++)
					{
						doneParts[l].Play();
					}
				}
			}
			else
            {
				// With no gun in either hand, stopChargeEvent fires once after a started charge
				// and the charge does not advance.
				if (wasCharing)
                {
					stopChargeEvent.Invoke();
				}
				wasCharing = false;
				return;
            }
		}
		if (partTarget)
		{
			particleParent.transform.position = partTarget.position;
			particleParent.transform.rotation = partTarget.rotation;
		}
		if (isCharging)
		{
			chargeAmount += Time.deltaTime;
			// The check is strictly greater, so with chargeUpTime 2 the charge finishes on the
			// first frame after 2 seconds have built up.
			if (chargeAmount > chargeUpTime)
			{
				FinishCharge();
			}
		}
	}
}
