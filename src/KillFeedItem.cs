using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

// Token: 0x02000522 RID: 1314
public class KillFeedItem : MonoBehaviour
{
	// Token: 0x0600251F RID: 9503 RVA: 0x000AF948 File Offset: 0x000ADB48
	public void AddItem(string string1, string string2, Sprite icon, Color color1, Color color2)
	{
		this.text1.transform.parent.gameObject.SetActive(true);
		this.text1.text = string1;
		this.text2.text = string2;
		this.iconImage.sprite = icon;
		this.text1.color = color1;
		this.text2.color = color2;
		// Jitter plus an active toggle restarts layout and animation; the text panel is then
		// reparented to the grandparent so it can trail the item on a spring.
		base.transform.position += Random.onUnitSphere;
		this.text1.transform.parent.gameObject.SetActive(false);
		this.text1.transform.parent.gameObject.SetActive(true);
		base.transform.position += Random.onUnitSphere;
		this.text1.transform.parent.SetParent(base.transform.parent.parent);
	}

	// Token: 0x06002520 RID: 9504 RVA: 0x000AFA7B File Offset: 0x000ADC7B
	public void AddItem(string string1, Color color)
	{
		this.singleText.transform.parent.gameObject.SetActive(true);
	}

	// Token: 0x06002521 RID: 9505 RVA: 0x000AFA98 File Offset: 0x000ADC98
	private void Update()
	{
		if (!this.text1 || !this.text1.transform.parent)
		{
			return;
		}
		// For the first two frames the panel snaps to the item so it does not spring in from its
		// old spot.
		if (this.i < 2)
		{
			this.text1.transform.parent.position = base.transform.position;
		}
		this.i++;
		// Spring stiffness decays from 10 toward 5 at 5 per second, settling after about a second.
		if (this.spring > 5f)
		{
			this.spring -= Time.deltaTime * 5f;
		}
		this.vel = FRILerp.Lerp(this.vel, (base.transform.position - this.text1.transform.parent.position) * this.spring, this.drag, true);
		this.text1.transform.parent.position += this.vel * Time.deltaTime;
	}

	// Token: 0x06002522 RID: 9506 RVA: 0x000AFBAC File Offset: 0x000ADDAC
	private void OnDestroy()
	{
		if (!this.text1 || !this.text1.transform.parent)
		{
			return;
		}
		// The panel has been reparented out of this object, so it must be destroyed separately to
		// avoid being left behind.
		UnityEngine.Object.DestroyImmediate(this.text1.transform.parent.gameObject);
	}

	// Token: 0x040025F6 RID: 9718
	public Image iconImage;

	// Token: 0x040025F7 RID: 9719
	public TextMeshProUGUI text1;

	// Token: 0x040025F8 RID: 9720
	public TextMeshProUGUI text2;

	// Token: 0x040025F9 RID: 9721
	public TextMeshProUGUI singleText;

	// Token: 0x040025FA RID: 9722
	private float drag = 15f;

	// Token: 0x040025FB RID: 9723
	private float spring = 10f;

	// Token: 0x040025FC RID: 9724
	private int i;

	// Token: 0x040025FD RID: 9725
	private Vector3 vel;
}
