/*
 * Keeps an object at its starting X and Z and sets its height each frame to the ocean surface
 * height sampled at that start point.
 */
using UnityEngine;
using ZenvaTro;

namespace ZenvaTro.Testing
{
	public class TestWaterHeight : MonoBehaviour
	{
		private Vector3 _origin;

		void Start()
		{
			_origin = transform.position;
		}

		void Update()
		{
			var temp = _origin;
			temp.y = Singleton<OceanManager>.Instance.GetWaterSurfaceHeight(_origin);
			transform.position = temp;
		}
	}
}
