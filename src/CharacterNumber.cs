/*
 * Computes a per-player number by folding a list of operations from left to right, starting at
 * zero: each step reads a value from a player source, scales it and combines it with the running
 * total. Other components on the same object read the result through GetNumber. In stacking mode,
 * Update adds each frame's result to a running sum, and a call with the default argument returns
 * that sum and resets it to zero.
 */
using UnityEngine;

public class CharacterNumber : MonoBehaviour
{
    /// <summary>
    /// Applied in array order; an empty array yields 0.
    /// </summary>
    public CharacterNumberInstance[] numberOperations;

    public bool stackingNumber;
    Player player;

    public float stackedNumber = 0;
    /// <summary>
    /// Torso position at the previous DistanceTravelled read, so that source gives the displacement
    /// since the last call.
    /// </summary>
    Vector3 lastPos;

    private void Update()
    {
        if (stackingNumber)
        {
            GetNumber(true);
        }
    }

    private void Start()
    {
        player = GetComponentInParent<Player>();
        lastPos = player.Torso.transform.position;
    }

    public float GetNumber(bool justUpdating = false)
    {
        float numbers = 0;
        for (int i = 0; i < numberOperations.Length; i++)
        {
            float cache = 0;

            if (numberOperations[i].numberSource == CharacterNumberInstance.NumberSource.Constant)
                cache = numberOperations[i].constant;

            if (numberOperations[i].numberSource == CharacterNumberInstance.NumberSource.Hp)
                cache = player.m_playerDeath.health;

            // Missing health is counted against a fixed 100.
            if (numberOperations[i].numberSource == CharacterNumberInstance.NumberSource.MissingHp)
                cache = 100 - player.m_playerDeath.health;

            if (numberOperations[i].numberSource == CharacterNumberInstance.NumberSource.Kills)
                cache = Landfall.Network.PhotonServerHandler.instance.LocalPlayer.NumberOfKills;

            if (numberOperations[i].numberSource == CharacterNumberInstance.NumberSource.MovemenSpeed)
                cache = player.m_torso.rig.velocity.magnitude;

            if (numberOperations[i].numberSource == CharacterNumberInstance.NumberSource.SinceGrounded)
                cache = player.standingData.sinceGrounded;

            if (numberOperations[i].numberSource == CharacterNumberInstance.NumberSource.PlayerAnimationState)
                cache = player.anim.animationState;

            if (numberOperations[i].numberSource == CharacterNumberInstance.NumberSource.DistanceTravelled)
            {
                // Reading this source also moves lastPos, so if two entries read DistanceTravelled
                // in one call, the second gets zero.
                float distance = (player.Torso.transform.position - lastPos).magnitude;
                lastPos = player.Torso.transform.position;
                cache = distance;
            }

            if (numberOperations[i].numberSource == CharacterNumberInstance.NumberSource.ReloadingPercentage)
                cache = player.m_weaponHandler.ReloadingAmount();

            // Every entry reads and scales its source, but Clamp, Curve and SetToIfPlayerDown
            // ignore that value: Clamp uses min and max, and SetToIfPlayerDown sets constant only
            // while the player is down. Example: with health 60, [MissingHp, Add, multiplier 0.5]
            // then [Clamp, min 0, max 10] gives 40 * 0.5 = 20, clamped to 10.
            cache *= numberOperations[i].numberMultiplier;

            if (numberOperations[i].numberOperation == CharacterNumberInstance.NumberOperation.Add)
                numbers += cache;
            if (numberOperations[i].numberOperation == CharacterNumberInstance.NumberOperation.Subtract)
                numbers -= cache;
            // Multiply or Divide as the first entry acts on the starting 0 and leaves 0; a zero
            // divisor gives Infinity or NaN under float division.
            if (numberOperations[i].numberOperation == CharacterNumberInstance.NumberOperation.Multiply)
                numbers *= cache;
            if (numberOperations[i].numberOperation == CharacterNumberInstance.NumberOperation.Divide)
                numbers /= cache;
            if (numberOperations[i].numberOperation == CharacterNumberInstance.NumberOperation.Clamp)
                numbers = Mathf.Clamp(numbers, numberOperations[i].min, numberOperations[i].max);
            if (numberOperations[i].numberOperation == CharacterNumberInstance.NumberOperation.Curve)
                numbers = numberOperations[i].curve.Evaluate(numbers);
            if (numberOperations[i].numberOperation == CharacterNumberInstance.NumberOperation.SetToIfPlayerDown && player && player.m_playerDeath && player.m_playerDeath.isDown)
                numbers = numberOperations[i].constant;
        }

        // Update's calls pass true and only add to stackedNumber. Any other caller gets the
        // stacked sum and clears it, so in stacking mode the value covers the frames since the
        // last read.
        if (stackingNumber)
        {
            if (justUpdating)
            {
                stackedNumber += numbers;
            }
            else
            {
                numbers = stackedNumber;
                stackedNumber = 0;
                return numbers;
            }
        }
        else
            return numbers;

        return numbers;
    }
}

[System.Serializable]
public class CharacterNumberInstance
{
    public enum NumberOperation
    {
        Add,
        Subtract,
        Multiply,
        Divide,
        Clamp,
        Curve,
        SetToIfPlayerDown
    }

    public NumberOperation numberOperation;
    public float min;
    public float max;
    public float constant;

    public enum NumberSource
    {
        Constant,
        Hp,
        MissingHp,
        Kills,
        MovemenSpeed,
        SinceGrounded,
        PlayerAnimationState,
        DistanceTravelled,
        ReloadingPercentage
    }

    public NumberSource numberSource;
    public float numberMultiplier = 1;
    public AnimationCurve curve;
}
