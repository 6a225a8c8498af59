/*
 * Makes an object ride the ocean surface by querying the ocean manager each frame. It samples the
 * summed wave displacement at the fixed starting point and at points 0.1 units along x and z, and
 * eases the object toward the displaced point. It also tilts the object so its up axis follows the
 * surface normal built from those samples. Position and normal each go through SmoothDamp with
 * their own velocity field, and both rely on the origin, rotation and starting values that Start
 * captures.
 */
using UnityEngine;

namespace ZenvaTro
{
    /// <summary>
    /// Sampling always uses the captured origin, never the current position, so the object bobs
    /// around its spawn point instead of drifting with the waves. A wave factor of 0 keeps it
    /// upright and 1 gives the full surface tilt, because Lerp clamps the factor. The tilt is
    /// applied on top of the starting rotation, so the original heading is kept.
    /// </summary>
    public class MoveObjectWizenvaTro : MonoBehaviour
    {
        // [대상 객체를 움직일 웨이브 움직임 factor]
        [SerializeField] private float _waveMovementFactor = 1.0f;
        // [보간을 위해 속도를 계산할 시간]
        [SerializeField] private float _smoothingTime = 1.0f;

        // [변화를 부드럽게 하기 위해, 원래의 시작 지점]
        private Vector3 _origin;
        // [대상 객체의 원래 회전 값]
        private Quaternion _originalRotation;
        // [부드러운 움직임을 위해 현재 방향을 저장]
        private Vector3 _smoothedNormal;
        // [부드러운 움직임을 위해 현재 위치를 저장]
        private Vector3 _smoothedPosition;
        // [부드러운 움직임을 위해 현재 방향의 속도를 저장]
        private Vector3 _normalVelocity;
        // [부드러운 움직임을 위해 현재 위치의 속도를 저장]
        private Vector3 _positionVelocity;

        // [Start 메서드는 다른 게임 코드를 위한 준비 단계]
        // - [/!/ 설정을 처리하는 것이 이 메서드의 주된 목적]
        private void Start() {
            // [대상 객체의 시작 위치]
            _origin = transform.position;
            // [대상 객체의 시작 회전값]
            _originalRotation = transform.rotation;
            // [아직 아무런 이동이 발생하지 않았기 때문에 방향 벡터는 위를 향하는 벡터, 곧 Vector3.up으로 설정]
            _smoothedNormal = Vector3.up;
            // [현재 위치는 대상 객체의 현재 위치로 설정]
            _smoothedPosition = transform.position;
        }
        // [Start 메서드와 동일하게 Update 메서드는 Unity에 내장된 이벤트를 처리하는 데 사용하는 메서드]
        // - Update 메서드는 프레임마다 한 번씩 호출됨
        private void Update() {
            // [대상 객체의 원래 시작 위치를 저장]
            Vector3 originalPoint = _origin;

            // [중심 지점에서 파도가 이동했을 때 객체가 가질 수 있는 경로를 기반으로 새로운 위치 값을 가져옴]
            Vector3 result = OceanManager.Instance.GetGerstnerPositon(originalPoint);
            // [X 방향과 Z 방향으로 조금 떨어진 지점의 파도 위치를 구해, 방향 계산에 쓸 두 축 벡터를 구함]
            Vector3 axisX = (OceanManager.Instance.GetGerstnerPositon(originalPoint + new Vector3(0.1f, 0, 0)) - result).normalized;
            // On flat water axisX is (1,0,0) and axisZ is (0,0,1), and Cross(axisZ, axisX) gives
            // (0,1,0). That operand order is what makes the normal point up rather than down.
            Vector3 axisZ = (OceanManager.Instance.GetGerstnerPositon(originalPoint + new Vector3(0, 0, 0.1f)) - result).normalized;
            // [새로 구한 위치를 현재 위치와 SmoothDamp를 이용하여 결합]
            _smoothedPosition = Vector3.SmoothDamp(_smoothedPosition, result, ref _positionVelocity, _smoothingTime);
            // [대상 객체의 위치를 새로 구한 위치로 이동]
            transform.position = _smoothedPosition;

            // [두 축 벡터의 교차곱으로 정규 벡터를 계산]
            Vector3 normal = Vector3.Cross(axisZ, axisX).normalized;
            // [웨이브 움직임 factor에 따라 위쪽 벡터와 정규 벡터를 보간]
            normal = Vector3.Lerp(Vector3.up, normal, _waveMovementFactor);
            // [새로 구한 정규 벡터를 현재 방향 벡터와 SmoothDamp를 이용하여 결합]
            _smoothedNormal = Vector3.SmoothDamp(_smoothedNormal, normal, ref _normalVelocity, _smoothingTime);

            // [위쪽 벡터에서 현재 방향 벡터로의 회전(이하 fromToRotation)을 구함]
            Quaternion fromToRotation = Quaternion.FromToRotation(Vector3.up, _smoothedNormal);
            // [대상 객체에 fromToRotation 회전을 적용]
            transform.rotation = fromToRotation * _originalRotation;
        }
    }
}
