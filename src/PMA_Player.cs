/*
 * Builds a non-physical preview copy of a player body and loops a recorded pose animation on it.
 * Play clones the prefab's "Body" child and dresses it through a CharacterGearHandler. It can
 * attach a kinematic weapon, then strips every script except FollowRig, along with all joints and
 * rigidbodies, so that only transforms remain. PlayAnimation and AnimTransition then start each
 * other in turn: the first steps through every recorded frame, and the second blends from the last
 * frame back to the first. The loop never ends on its own, and both use real time, so the preview
 * keeps moving when the time scale is zero.
 */
using UnityEngine;

public class PMA_Player : MonoBehaviour
{
    /// <summary>
    /// When true, Start calls Play; nothing else in this class starts the preview.
    /// </summary>
    public bool playOnStart;

    /// <summary>
    /// Extra real-time pause that only the first frame of playback gets, because PlayAnimation sets
    /// it back to zero after one use.
    /// </summary>
    public float startDelay;

    public GameObject playerPrefab;

    public PlayerMoveAnimation animtion;

    public Gear[] clothes;

    public GameObject weapon;

    /// <summary>
    /// Shapes the blend from the last frame back to the first. The time of its last key sets the
    /// blend's length, and the counter advances at three times real time, so the default curve
    /// ending at 1 blends in about a third of a second.
    /// </summary>
    public AnimationCurve resetCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    private void Start()
    {
        if (playOnStart)
        {
            Play();
        }
    }

    private void Play()
    {
        // Only the prefab's "Body" child is cloned, so the prefab's root components and other
        // children are not part of the preview.
        GameObject gameObject = Object.Instantiate(playerPrefab.transform.Find("Body").gameObject);
        gameObject.transform.SetParent(base.transform);
        CharacterGearHandler characterGearHandler = gameObject.AddComponent<CharacterGearHandler>();
        // These bone paths must exist under the clone; Find returns null for a missing path, and
        // the gear handler then gets no anchor for that bone.
        characterGearHandler.m_transformHead = gameObject.transform.Find("Model/Armature/Neck/Head");
        characterGearHandler.m_transformTorso = gameObject.transform.Find("Model/Armature/Torso");
        characterGearHandler.m_transformFootLeft = gameObject.transform.Find("Model/Armature/Knee_Left");
        characterGearHandler.m_transformFootRight = gameObject.transform.Find("Model/Armature/Knee_Right");
        for (int i = 0; i < clothes.Length; i++)
        {
            characterGearHandler.AttachGear(clothes[i], false);
        }

        if (weapon)
        {
            // The weapon spawns at this object's position under "Rigidbodies". Its GetComponent
            // result is used without a check, so the weapon must carry a Rigidbody.
            GameObject gameObject2 = Object.Instantiate(weapon, base.transform.position, Quaternion.identity);
            gameObject2.transform.SetParent(gameObject.transform.Find("Rigidbodies"));
            gameObject2.name = "WeaponObject";
            gameObject2.GetComponent<Rigidbody>().isKinematic = true;
        }

        // Object.Destroy is deferred to the end of the frame, so the CharacterGearHandler added
        // above has already attached the gear before it too is removed here; only FollowRig
        // scripts survive.
        MonoBehaviour[] componentsInChildren = gameObject.GetComponentsInChildren<MonoBehaviour>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            if (componentsInChildren[i].GetType() != typeof(FollowRig))
            {
                Object.Destroy(componentsInChildren[i]);
            }
        }

        // Joints are removed before rigidbodies, and immediately, because Unity refuses to remove
        // a Rigidbody while a joint still depends on it.
        ConfigurableJoint[] componentsInChildren2 = gameObject.GetComponentsInChildren<ConfigurableJoint>();
        foreach (ConfigurableJoint obj in componentsInChildren2)
        {
            Object.DestroyImmediate(obj);
        }

        Rigidbody[] componentsInChildren3 = gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody obj2 in componentsInChildren3)
        {
            Object.DestroyImmediate(obj2);
        }

        Renderer[] componentsInChildren4 = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer obj3 in componentsInChildren4)
        {
            // Layer 0 is Unity's Default layer, so every rendered part ends up there whatever
            // layer the prefab used.
            obj3.gameObject.layer = 0;
        }

        gameObject.GetComponentsInChildren<Gear>();
        // Raises the root 0.9 units above this object, then shifts it back by the hip's local
        // offset. For example, a hip at local (0, 0.5, 0) leaves the root 0.4 above this object,
        // so the hip rather than the root sits near that height.
        gameObject.transform.position = base.transform.position + Vector3.up * 0.9f;
        Vector3 vector = gameObject.transform.Find("Rigidbodies/Hip").localPosition;
        gameObject.transform.position -= vector;
        // Passing default(Vector3) makes PlayAnimation take the first animated bone's current
        // world position as the origin.
        StartCoroutine(PlayAnimation(gameObject.transform.Find("Rigidbodies"), animtion, default(Vector3)));
    }

    private System.Collections.IEnumerator PlayAnimation(Transform targetTransform, PlayerMoveAnimation anim, Vector3 overrideRelativePos = default(Vector3))
    {
        // Waits one frame so the deferred Destroy calls from Play have run before any pose is
        // applied.
        yield return 0;
        // Recorded positions are offsets from this origin, which is the first animation object's
        // position when playback begins. animationObjects must not be empty, and a zero override
        // is treated as not given.
        Vector3 relativePos = targetTransform.Find(anim.animationObjects[0].transformPath).position;
        if (overrideRelativePos != Vector3.zero)
        {
            relativePos = overrideRelativePos;
        }

        // Every animation object needs at least anim.frames entries in both positions and
        // rotations.
        for (int animFrames = 0; animFrames < anim.frames; animFrames++)
        {
            for (int i = 0; i < anim.animationObjects.Count; i++)
            {
                if (targetTransform == null)
                {
                    continue;
                }

                Transform transform = targetTransform.Find(anim.animationObjects[i].transformPath);
                if (transform)
                {
                    transform.position = anim.animationObjects[i].positions[animFrames] + relativePos;
                    transform.rotation = anim.animationObjects[i].rotations[animFrames];
                }
            }

            // Both waits use real time. With startDelay 2 and frameInterval 0.05, the first frame
            // holds for 2.05 s and every later frame for 0.05 s.
            yield return new WaitForSecondsRealtime(anim.frameInterval);
            yield return new WaitForSecondsRealtime(startDelay);
            startDelay = 0f;
        }

        // Hands the same origin to the blend, so later passes reuse it instead of re-reading a
        // bone that is already moving.
        StartCoroutine(AnimTransition(targetTransform, anim, relativePos));
    }

    private System.Collections.IEnumerator AnimTransition(Transform targetTransform, PlayerMoveAnimation anim, Vector3 overrideRelativePos = default(Vector3))
    {
        // animFrames stays at 0, so the blend always ends on the first recorded frame.
        int animFrames = 0;
        float counter = 0f;
        float resetTime = resetCurve.keys[resetCurve.keys.Length - 1].time;
        while (counter < resetTime)
        {
            counter += Time.unscaledDeltaTime * 3f;
            if (counter > resetTime)
            {
                // Clamping makes the last step evaluate the curve exactly at its end, which leaves
                // the pose on frame 0 just before PlayAnimation restarts.
                counter = resetTime;
            }

            for (int i = 0; i < anim.animationObjects.Count; i++)
            {
                if (targetTransform == null)
                {
                    continue;
                }

                Transform transform = targetTransform.Find(anim.animationObjects[i].transformPath);
                if (transform)
                {
                    Vector3 a = anim.animationObjects[i].positions[animFrames] + overrideRelativePos;
                    Quaternion a2 = anim.animationObjects[i].rotations[animFrames];
                    Vector3 b = anim.animationObjects[i].positions[anim.frames - 1] + overrideRelativePos;
                    Quaternion b2 = anim.animationObjects[i].rotations[anim.frames - 1];
                    // At curve value 0 the pose is the last frame, and at 1 it is the first.
                    // LerpUnclamped lets curve values outside 0 to 1 overshoot past either pose.
                    transform.position = Vector3.LerpUnclamped(b, a, resetCurve.Evaluate(counter));
                    transform.rotation = Quaternion.LerpUnclamped(b2, a2, resetCurve.Evaluate(counter));
                }
            }

            yield return null;
        }

        StartCoroutine(PlayAnimation(targetTransform, anim, overrideRelativePos));
    }
}
