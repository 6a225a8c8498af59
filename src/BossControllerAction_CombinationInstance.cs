/*
 * Serializable settings for one sub-action run by BossControllerAction_Combination; actionType
 * decides which of the other fields are read.
 */
using UnityEngine;

[System.Serializable]
public class BossControllerAction_CombinationInstance
{
    public enum ActionType
    { Wait, Attack, Equip, UnityEvent, GoToPlayer, GoToPoint, LookAtPlayer, LookAtPoint, SetFullHP, TakeDamagePerSecond }
    public ActionType actionType;


    public float attackRange = float.PositiveInfinity;

    public UnityEngine.Events.UnityEvent unityEvent;
    public GameObject eqiupObject;

    public Transform targetPoint;
    public float moveSpeed = 1f;
    public bool sprint = true;

    public float playerLookPrediction;
    public float lerpSpeed = 5f;

    public bool ignoreYLook;
    public Vector3 lookOffset;

    public bool allowMultipleCalls;

    public float dmgPerSecond = 5f;

    /// <summary>
    /// Set after an Equip or UnityEvent entry fires, and cleared by ResetValues on each
    /// StartAction.
    /// </summary>
    [HideInInspector]
    public bool hasCalled;
}
