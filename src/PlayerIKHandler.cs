/*
 * Drives hand IK targets while the player is seated. Entering a seat turns on the first child as
 * the IK root. Each LateUpdate then pins this rig at a fixed local offset and sets each hand: it
 * goes to a held item's grip point, or eases toward a rest point in front of the camera. Leaving
 * the seat turns the IK root off again, and isSitting makes each switch happen once per
 * transition.
 */
using UnityEngine;

public class PlayerIKHandler : MonoBehaviour
{
	public Transform handLeft;

	public Transform handRight;

	public Transform hip;

	private GameObject ikRoot;

	private Holding holding;

	private Sitting sitting;

	private Player player;

	private bool isSitting;

	private Vector3 vel;

	private Vector3 lastPos;

	private bool firstSiulation = true;

	private void Start()
	{
		ikRoot = base.transform.GetChild(0).gameObject;
		holding = GetComponentInParent<Holding>();
		sitting = GetComponentInParent<Sitting>();
		player = GetComponentInParent<Player>();
	}

	private void LateUpdate()
	{
		if (sitting.isSeated)
		{
			if (!isSitting)
			{
				ikRoot.SetActive(value: true);
				isSitting = true;
			}
			base.transform.localPosition = new Vector3(0f, -1.3f, 0.3f);
			if (holding.heldObjectOffHand)
			{
				handLeft.transform.position = holding.heldObjectOffHand.rightHandPos.position;
			}
			else
			{
				DoSimulatedPID(handLeft, player.m_playerCamera.transform.TransformPoint(-0.1f, -0.25f, 0.35f), sitting.currentSeat.hipConnectionRig);
			}
			if (holding.heldObject)
			{
				// This runs after the off-hand step, so a main item's left grip overrides the left
				// hand only when no off-hand item is held.
				if (!holding.heldObjectOffHand && holding.heldObject.leftHandPos)
				{
					handLeft.transform.position = holding.heldObject.leftHandPos.position;
				}
				handRight.transform.position = holding.heldObject.rightHandPos.position;
			}
			else
			{
				DoSimulatedPID(handRight, player.m_playerCamera.transform.TransformPoint(0.1f, -0.25f, 0.35f), sitting.currentSeat.hipConnectionRig);
			}
		}
		else if (isSitting)
		{
			ikRoot.SetActive(value: false);
			isSitting = false;
		}
	}

	public void DoSimulatedPID(Transform targetTransform, Vector3 targetPosition, Rigidbody vehicleRig = null)
	{
		// The desired velocity is 15 times the gap to the target, and the step is capped at 0.02
		// s. A 0.1 m gap gives 1.5 m/s, which moves the hand 0.03 m per step once vel has caught
		// up.
		float num = Mathf.Clamp(Time.smoothDeltaTime, 0f, 0.02f);
		vel = FRILerp.Lerp(vel, (targetPosition - targetTransform.position) * 15f, 20f, true);
		targetTransform.position += vel * num;
	}
}
