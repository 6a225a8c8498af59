using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Token: 0x02000472 RID: 1138
public class HoverEvent_WobbleButton : MonoBehaviour
{
	// Token: 0x060021F5 RID: 8693 RVA: 0x0009519C File Offset: 0x0009339C
	private void Awake()
	{
		// The components are added and wired here in Awake, so a ScaleShake or HoverEvent placed
		// on the same object in the editor gets a second instance next to it.
		HoverEvent whatever = base.gameObject.AddComponent<HoverEvent>();
		ScaleShake whatever2 = base.gameObject.AddComponent<ScaleShake>();
		// A Button is required on this object; without one the onClick wiring throws.
		Button whatever3 = base.GetComponent<Button>();
		whatever2.spring = this.spring;
		whatever2.drag = this.drag;
		whatever2.forceToAdd = this.force;
		whatever2.highToSet = this.max;
		whatever2.lowToSet = this.min;
		// Scale wobble ignores time scale so it still animates while the game is paused.
		whatever2.useTimeScale = false;
		UnityEvent unityEvent = new UnityEvent();
		unityEvent.AddListener(new UnityAction(whatever2.SetHigh));
		whatever.enterEvent = unityEvent;
		UnityEvent unityEvent2 = new UnityEvent();
		unityEvent2.AddListener(new UnityAction(whatever2.SetLow));
		whatever.exitEvent = unityEvent2;
		// A click adds force (negative by default, -0.1) so the button dips, while hover only
		// moves the spring target between min and max.
		whatever3.onClick.AddListener(new UnityAction(whatever2.AddForce));
	}

	// Token: 0x040023DE RID: 9182
	public float min = 1f;

	// Token: 0x040023DF RID: 9183
	public float max = 1.1f;

	// Token: 0x040023E0 RID: 9184
	public float spring = 1f;

	// Token: 0x040023E1 RID: 9185
	public float drag = 1f;

	// Token: 0x040023E2 RID: 9186
	public float force = -0.1f;
}
