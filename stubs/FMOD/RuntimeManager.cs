// Stand-in for FMOD for Unity (FMODUnity): RuntimeManager, the static entry to FMOD Studio. Nothing
// is heard; instances, VCAs, global parameters and banks are kept in the stand-in's table (see
// EventInstance). No banks are read, so every non-empty event path names an event; an empty path
// is not found, as an unassigned event field is in the library: CreateInstance throws and
// PlayOneShot logs a warning.
// Part of the stand-in: PlayedOneShots, the record of every one-shot played (an instance started
// and then released, as PlayOneShot and PlayOneShotAttached do), each with its event path and
// position, in order, so that a run can see what played. A run may read or clear it.
// PlayOneShot also has the game's two non-stock forms: with volume and pitch, and with volume,
// pitch and one parameter (a name and a value; an empty name sets none).
using System;
using System.Collections.Generic;
using FMOD.StandIn;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public struct OneShot
        {
            public string Path;
            public Vector3 Position;
        }

        public static readonly List<OneShot> PlayedOneShots = new List<OneShot>();

        public static FMOD.Studio.System StudioSystem
        {
            get { return new FMOD.Studio.System(); }
        }

        public static EventInstance CreateInstance(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new EventNotFoundException(path);
            }
            return new EventInstance(StudioState.CreateInstance(path));
        }

        public static void PlayOneShot(string path, Vector3 position = new Vector3())
        {
            PlayOneShot(path, position, 1f, 1f, "", 0f, false);
        }

        public static void PlayOneShot(string path, Vector3 position, float volume, float pitch)
        {
            PlayOneShot(path, position, volume, pitch, "", 0f, false);
        }

        public static void PlayOneShot(string path, Vector3 position, float volume, float pitch, string parameterName, float parameterValue, bool ignoreSeekSpeed)
        {
            EventInstance instance;
            if (!TryCreateInstance(path, out instance))
            {
                return;
            }
            instance.set3DAttributes(position.To3DAttributes());
            instance.setVolume(volume);
            instance.setPitch(pitch);
            if (!string.IsNullOrEmpty(parameterName))
            {
                instance.setParameterByName(parameterName, parameterValue, ignoreSeekSpeed);
            }
            instance.start();
            instance.release();
            // Nothing holds a one-shot's handle, so nothing could stop it: it is freed once recorded.
            StudioState.Free(instance.m_handle);
        }

        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            EventInstance instance;
            if (!TryCreateInstance(path, out instance))
            {
                return;
            }
            AttachInstanceToGameObject(instance, gameObject.transform);
            instance.start();
            instance.release();
            // Nothing holds a one-shot's handle, so nothing could stop it: it is freed once recorded.
            StudioState.Free(instance.m_handle);
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            EventState state = StudioState.Find(instance.m_handle);
            if (state == null)
            {
                return;
            }
            state.AttachedTransform = transform;
            if (transform != null)
            {
                state.Attributes = transform.To3DAttributes();
            }
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
            AttachInstanceToGameObject(instance, transform);
            EventState state = StudioState.Find(instance.m_handle);
            if (state != null && transform != null && rigidBody != null)
            {
                state.Attributes.velocity = RuntimeUtils.ToFMODVector(rigidBody.velocity);
            }
        }

        public static void AttachInstanceToGameObject(EventInstance instance, GameObject gameObject)
        {
            AttachInstanceToGameObject(instance, gameObject.transform);
        }

        public static void LoadBank(string bankName, bool loadSamples = false)
        {
            int count;
            StudioState.LoadedBanks.TryGetValue(bankName, out count);
            StudioState.LoadedBanks[bankName] = count + 1;
        }

        public static void UnloadBank(string bankName)
        {
            int count;
            if (!StudioState.LoadedBanks.TryGetValue(bankName, out count))
            {
                return;
            }
            if (count > 1)
            {
                StudioState.LoadedBanks[bankName] = count - 1;
            }
            else
            {
                StudioState.LoadedBanks.Remove(bankName);
            }
        }

        public static VCA GetVCA(string path)
        {
            return new VCA(path);
        }

        private static bool TryCreateInstance(string path, out EventInstance instance)
        {
            instance = default(EventInstance);
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogWarning("[FMOD] Event not found: " + path);
                return false;
            }
            instance = CreateInstance(path);
            return true;
        }
    }

    internal class EventNotFoundException : Exception
    {
        public EventNotFoundException(string path)
            : base("[FMOD] Event not found: " + path)
        {
        }
    }
}
