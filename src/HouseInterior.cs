using UnityEngine;

// Token: 0x02000471 RID: 1137
public class HouseInterior : MonoBehaviour
{
}
