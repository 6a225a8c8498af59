/*
 * Drives the ocean material and answers wave queries on the CPU with the same wave set and clock.
 * Each frame, Update pushes the water settings, a time value, the surface height and a
 * distance-based wave strength to the material. GetGerstnerPositon sums eight Gerstner offsets for
 * a rest point. GetWaterSurfaceHeight searches for the rest point whose displaced position lands
 * over a given spot. OverrideTimeEvaluationFunction replaces the clock used by both the shader
 * time and the CPU queries.
 */
using UnityEngine;
using Sirenix.Serialization;
using System;

namespace ZenvaTro {
    public class OceanManager : Singleton<OceanManager> {
        /// <summary>
        /// The wave loops read indices 0 to 7, so Waves must hold at least eight entries.
        /// </summary>
        [SerializeField] private WaterSetting _waterSetting;
        [SerializeField] private float _maximumWaveAmountHeight = 10;
        [SerializeField] private float _waveAmountFalloff = 30;
        private MeshRenderer _oceanRenderer;
        /// <summary>
        /// [Time.time을 반환하는 기본 함수. 오버라이드하려면, OverrideTimeEvaluationFunction 메서드에 새로운 함수를 전달]
        /// </summary>
        private System.Func<float> _timeEvalFunction = () => Time.time;

        protected override void Awake() {
            base.Awake();
            // The first MeshRenderer on this object or its children is taken as the ocean surface.
            // If there is none, Update returns early every frame.
            _oceanRenderer = GetComponentInChildren<MeshRenderer>();
        }

        private void Update() {
            if (_oceanRenderer == null || _waterSetting == null) {
                return;
            }
            _waterSetting.ApplyShaderVariables(0.0f, _oceanRenderer.sharedMaterial);

            // Outside play mode the shader time is held at 0, so the waves stay frozen in the
            // editor.
            if (Application.isPlaying) {
                Shader.SetGlobalFloat("_OceanTime", _timeEvalFunction());
            } else {
                Shader.SetGlobalFloat("_OceanTime", 0.0f);
            }
            // These values are set on sharedMaterial, so every renderer using that material sees
            // them.
            _oceanRenderer.sharedMaterial.SetFloat("_WaterSurfaceHeight", transform.position.y);
            _oceanRenderer.sharedMaterial.SetFloat("_WaveAmountMultiplier", GetWaveAmountMultiplier());
        }

        /// <summary>
        /// [Time.time 대신 다른 함수 활용. 디폴트 함수는 Time.time에 해당]
        /// </summary>
        /// <param name="timeEvalFunction"></param>
        public void OverrideTimeEvaluationFunction(Func<float> timeEvalFunction) {
            this._timeEvalFunction = timeEvalFunction;
        }

        public Vector3 GetGerstnerPositon(Vector3 worldPos) {
            Vector3 res = worldPos;

            // Every offset is evaluated at the undisplaced input and added to it, so the result is
            // where that rest point moves to.
            for (int i = 0; i < 8; i++) {
                res += GerstnerPosInternal(worldPos, _waterSetting.Waves[i]);
            }

            return res;
        }

        public float GetWaterSurfaceHeight(Vector3 worldPos) {
            worldPos.y = transform.position.y;
            Vector3 output = worldPos;
            Vector3 offset = Vector3.zero;

            // Waves also move points sideways, so sampling at worldPos lands elsewhere. Each pass
            // moves the sample back by half the horizontal miss and tries again. For example, if
            // sampling at worldPos lands 1 unit ahead in x, the next sample starts 0.5 behind.
            for (int i = 0; i < 8; i++) {
                output.y = transform.position.y;
                offset = GetGerstnerPositon(output);
                Vector3 delta = offset - worldPos;
                delta.y = 0;
                output -= delta * 0.5f;
            }

            // The sample starts at the ocean's own y, so the result is an absolute world height
            // rather than an offset.
            return offset.y;
        }
        private float m_Height;
        /// <summary>
        /// The Ocean system will become more visually dull over larger distances. We simulate this to fake something
        /// similar to multiple waves in the distance.
        /// </summary>
        /// <returns></returns>
        private float GetWaveAmountMultiplier() {
            // Camera height comes from the local player, otherwise from the spectated player,
            // otherwise a fixed 1.
            if (Player.localPlayer) {
                m_Height = Player.localPlayer.m_playerCamera.transform.position.y;
            } else if (Player.spectatingPlayer) {
                m_Height = Player.spectatingPlayer.m_playerCamera.transform.position.y;
            } else {
                m_Height = 1f;
            }
            float height = m_Height - transform.position.y;
            height -= _maximumWaveAmountHeight;
            // With a maximum height of 10, a falloff of 30 and the ocean at y 0, a camera at y 25
            // gives 15/30 and a multiplier of 0.5. At y 10 or below the result is clamped to 1,
            // and at y 40 or above it is clamped to 0.
            return Mathf.Clamp01(1.0f - (height / _waveAmountFalloff));
        }

        private Vector3 GerstnerPosInternal(Vector3 worldPos, WaterSetting.GerstnerWaveSetting wave) {
            Vector3 res;
            // Wavelength scales the distance travelled along the wave direction and Phase scales
            // time inside the same angle. Horizontal motion follows the cosine and height follows
            // the sine, so points trace loops.
            res.x = wave.Steepness * wave.Amplitude * wave.DirectionAsVector3.x * Mathf.Cos(wave.Wavelength * (Vector3.Dot(wave.DirectionAsVector3, worldPos)) + wave.Phase * _timeEvalFunction());
            res.z = wave.Steepness * wave.Amplitude * wave.DirectionAsVector3.z * Mathf.Cos(wave.Wavelength * (Vector3.Dot(wave.DirectionAsVector3, worldPos)) + wave.Phase * _timeEvalFunction());
            res.y = wave.Amplitude * Mathf.Sin(wave.Wavelength * (Vector3.Dot(wave.DirectionAsVector3, worldPos)) + wave.Phase * _timeEvalFunction());
            return res;
        }
    }
}
