/*
 * Stores Gerstner wave parameters in an asset created from the editor menu and copies them into a
 * material or a compute shader as parallel per-wave arrays, together with a surface height. Both
 * upload methods walk the waves in the same order, so index i in every array describes the same
 * wave. The compute variant also sends a packed vector for each wave and the current game time.
 */
using UnityEngine;

namespace ZenvaTro
{
	[CreateAssetMenu]
	public class WaterSetting : ScriptableObject {
		/// <summary>
		/// The array length sets how many waves every upload sends; it starts at eight.
		/// </summary>
		[SerializeField] private GerstnerWaveSetting[] _waves = new GerstnerWaveSetting[8];

		[System.Serializable]
		public class GerstnerWaveSetting
		{
			[SerializeField, Range(0, 360)] public float _direction;
			[SerializeField] private float _amplitude;
			[SerializeField] public float _phase;
			[SerializeField] public float _wavelength = 1;
			[SerializeField] private float _steepness;

			public float Amplitude => _amplitude;
			public float Direction => _direction;
			/// <summary>
			/// Turns the compass angle into a unit vector on the XZ plane: 0 degrees gives (0,0,1)
			/// and 90 gives (1,0,0).
			/// </summary>
			public Vector3 DirectionAsVector3 => new Vector3(Mathf.Sin(_direction * Mathf.Deg2Rad), 0, Mathf.Cos(_direction * Mathf.Deg2Rad));
			public float Phase => _phase;
			public float Steepness => _steepness;
			public float Wavelength => _wavelength;
		}

		public GerstnerWaveSetting[] Waves => _waves;

		public void ApplyShaderVariables(float surfaceHeight, Material oceanMaterialT1)
		{
			var amplitudes = new float[Waves.Length];
			var phases = new float[Waves.Length];
			var wavelengths = new float[Waves.Length];
			var steepnesses = new float[Waves.Length];
			// Directions are stored as Vector4, so each converted Vector3 gets w = 0.
			var directions = new Vector4[Waves.Length];

			for (int i = 0; i < Waves.Length; i++)
			{
				amplitudes[i] = Waves[i].Amplitude;
				phases[i] = Waves[i].Phase;
				wavelengths[i] = Waves[i].Wavelength;
				directions[i] = Waves[i].DirectionAsVector3;
				steepnesses[i] = Waves[i].Steepness;
			}

			oceanMaterialT1.SetFloatArray("_GerstnerAmplitudes", amplitudes);
			oceanMaterialT1.SetFloatArray("_GerstnerPhases", phases);
			oceanMaterialT1.SetFloatArray("_GerstnerWavelengths", wavelengths);
			oceanMaterialT1.SetFloatArray("_GerstnerSteepness", steepnesses);
			oceanMaterialT1.SetVectorArray("_GerstnerDirections", directions);
			oceanMaterialT1.SetFloat("_WaterSurfaceHeight", surfaceHeight);
		}

		public void ApplyShaderVariables(float surfaceHeight, ComputeShader compute)
		{
			float[] amplitudes = new float[Waves.Length];
			float[] phases = new float[Waves.Length];
			float[] wavelengths = new float[Waves.Length];
			float[] steepnesses = new float[Waves.Length];
			Vector4[] directions = new Vector4[Waves.Length];
			Vector4[] settings = new Vector4[Waves.Length];

			for (int i = 0; i < Waves.Length; i++)
			{
				amplitudes[i] = Waves[i].Amplitude;
				phases[i] = Waves[i].Phase;
				wavelengths[i] = Waves[i].Wavelength;
				directions[i] = Waves[i].DirectionAsVector3;
				steepnesses[i] = Waves[i].Steepness;
				// Packs one wave as x steepness, y amplitude, z wavelength and w phase, repeating
				// the values in the separate arrays.
				settings[i] = new Vector4(Waves[i].Steepness, Waves[i].Amplitude, Waves[i].Wavelength, Waves[i].Phase);
			}

			compute.SetFloats("_GerstnerAmplitudes", amplitudes);
			compute.SetFloats("_GerstnerPhases", phases);
			compute.SetFloats("_GerstnerWavelengths", wavelengths);
			compute.SetFloats("_GerstnerSteepness", steepnesses);
			compute.SetVectorArray("_GerstnerDirections", directions);
			compute.SetVectorArray("_GerstnerSettings", settings);
			// Time.time is read once here, so the shader's time changes only when this method is
			// called again.
			compute.SetFloat("_IngameTime", Time.time);
			compute.SetFloat("_WaterSurfaceHeight", surfaceHeight);
		}
	}
}
