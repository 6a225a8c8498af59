/*
 * Plays camera recoil along an AnimationCurve. AddRecoil stores the curve, the speed and the
 * scaled amounts. Each Update steps along the curve and applies only the change in its value since
 * the last frame, turning xRotation and adding to mouseY.rotation, so the total follows the
 * curve's shape.
 */
using UnityEngine;

namespace TABG
{
    public class CameraRecoil : MonoBehaviour
    {

        public Transform yRotation;
        public Transform xRotation;
        float counter = 0f;
        private float speed = 1f;
        private float lastValue;
        private AnimationCurve usedCurve;
        private float deltaValue;

        private float xRecoil;
        private float yRecoil;

        private bool hasCurve = false;

        private MouseYLook mouseY;

        void Start()
        {
            mouseY = GetComponentInChildren<MouseYLook>();
        }

        private void Update()
        {
            if (hasCurve)
            {
                var deltaTime = Mathf.Clamp(Time.deltaTime, 0f, 0.02f);

                // Stops once counter passes the last key's time plus 0.1 * speed.
                if (counter < usedCurve.keys[usedCurve.length - 1].time + (0.1f * speed))
                {
                    counter += deltaTime * speed;
                    var value = usedCurve.Evaluate(counter);
                    deltaValue = value - lastValue;
                    lastValue = value;
                    xRotation.Rotate(Vector3.up * deltaTime * xRecoil * deltaValue);
                    mouseY.rotation += deltaTime * yRecoil * deltaValue;
                }
            }
        }
        public void AddRecoil(Vector2 recoil, AnimationCurve curve, float recoulSpeed = 1f)
        {
            // This division and the deltaTime multiply in Update roughly cancel. For example,
            // recoil.x of 1 at a smoothDeltaTime of 0.02 gives 0.5, so xRecoil becomes 15.
            recoil /= (100f * Time.smoothDeltaTime);
            speed = recoulSpeed;

            counter = 0f;
            lastValue = curve.Evaluate(0f);

            usedCurve = curve;


            xRecoil = recoil.x * 30f;
            yRecoil = recoil.y * -30f;
            hasCurve = true;
        }
    }
}
