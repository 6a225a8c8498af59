/*
 * Lets the player zoom and pan a map while its first child is active. The scroll wheel drives a
 * springy zoom applied as that child's scale, and dragging with the left mouse button adds pan
 * velocity that moves the grandchild. FixedUpdate multiplies both velocities by 0.6 each physics
 * step, and the pan is clamped to a range that grows with the square root of the zoom.
 */
using UnityEngine;

public class MapControl : MonoBehaviour
{
	private void Start()
	{
		// Expects child 0 to be the scaled map and its child 0 to be the panned content.
		this.mapObject = base.transform.GetChild(0);
		this.mapObjectMove = this.mapObject.GetChild(0);
	}

	private void Update()
	{
		if (!this.mapObject.gameObject.activeSelf)
		{
			return;
		}
		this.Zoom();
		this.Move();
	}

	private void Move()
	{
		if (Input.GetKey(KeyCode.Mouse0))
		{
			this.moveVelocity.y = this.moveVelocity.y + Input.GetAxis("Mouse Y");
			this.moveVelocity.x = this.moveVelocity.x + Input.GetAxis("Mouse X");
		}
		// The panned object sits inside the scaled one, so dividing by zoom offsets the parent's
		// scale.
		this.mapObjectMove.transform.localPosition += new Vector3(this.moveVelocity.x, this.moveVelocity.y, 0f) * Time.deltaTime * 300f / this.currentZoomLevel;
		// At zoom 1 the limit is 0, so the map cannot pan; at zoom 5 the limit is 2 times xScale.
		float num = Mathf.Pow(Mathf.Clamp(this.currentZoomLevel - 1f, 0f, 99909f), 0.5f) * this.xScale;
		float num2 = Mathf.Pow(Mathf.Clamp(this.currentZoomLevel - 1f, 0f, 99999f), 0.5f) * this.yScale;
		this.mapObjectMove.transform.localPosition = new Vector3(Mathf.Clamp(this.mapObjectMove.transform.localPosition.x, -num, num), Mathf.Clamp(this.mapObjectMove.transform.localPosition.y, -num2, num2), 0f);
	}

	private void Zoom()
	{
		float axis = Input.GetAxis("Mouse ScrollWheel");
		// A higher zoom makes each scroll step larger, and zooming in gets an extra 15%.
		float num = axis * (0.8f + this.currentZoomLevel * 2f) * 1.5f;
		if (num > 0f)
		{
			num *= 1.15f;
		}
		this.targetZoomLevel += num * 0.5f;
		// The target stays within 1..20, while the current zoom can overshoot to anywhere in
		// 0.95..25 through the velocity spring.
		this.targetZoomLevel = Mathf.Clamp(this.targetZoomLevel, 1f, 20f);
		this.zoomVelocity += num * 5f;
		float num2 = this.targetZoomLevel - this.currentZoomLevel;
		num2 = Mathf.Clamp(num2, -15f, 15f);
		// The spring pull is capped by clamping the gap to ±15.
		this.zoomVelocity += num2 * Time.deltaTime * 250f;
		this.currentZoomLevel += this.zoomVelocity * Time.deltaTime;
		this.currentZoomLevel = Mathf.Clamp(this.currentZoomLevel, 0.95f, 25f);
		this.mapObject.transform.localScale = this.currentZoomLevel * Vector3.one;
	}

	private void FixedUpdate()
	{
		this.zoomVelocity *= 0.6f;
		this.moveVelocity *= 0.6f;
	}

	private float zoomVelocity = 1f;

	private float targetZoomLevel = 1f;

	private float mapScale;

	private float currentZoomLevel = 1f;

	private Transform mapObject;

	private Transform mapObjectMove;

	private Vector2 moveVelocity;

	public AnimationCurve xCurve;

	public AnimationCurve yCurve;

	public float xScale;

	public float yScale;
}
