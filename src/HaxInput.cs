/*
 * Turns the raw held state of each player control into three per-frame values: IsPressed,
 * WasPressed for the frame a control goes down, and WasReleased for the frame it comes up. Once
 * per frame, Update compares each raw m_ control with the value it stored the frame before. It
 * sets at most one edge flag, then stores the new held state for the next comparison. Every
 * control gets its own independent block, so the blocks could run in any order. All state lives on
 * the shared PlayerActions instance, and a static Instance lets other scripts reach this
 * component.
 */
using UnityEngine;

public class HaxInput : MonoBehaviour
{
    /// <summary>
    /// Static handle to the most recent instance. It stays null until that instance's Start has
    /// run, so another script cannot rely on it from its own Awake.
    /// </summary>
    public static HaxInput Instance;

    /// <summary>
    /// Cached shared action set. Both the raw m_ controls read here and the derived controls
    /// written here live on it.
    /// </summary>
    TABGInput.PlayerActions m_PlayerActions;

    /// <summary>
    /// Start runs after every Awake in the scene, so PlayerActions.Instance only has to exist by
    /// then. Update assumes the cached reference is non-null.
    /// </summary>
    void Start()
    {
        m_PlayerActions = TABGInput.PlayerActions.Instance;
        Instance = this;
    }

    /// <summary>
    /// Each control is sampled once per frame, so a press that begins and ends between two Updates
    /// leaves no edge. Scripts see the flags only during the frame in which this Update set them.
    /// Whether a reader runs before or after this Update in that frame follows Unity's script
    /// execution order.
    /// </summary>
    void Update()
    {
        // Clearing both edges first makes each flag last exactly one frame. Trace: in frame 1 the
        // raw control is down and the stored one is up, so WasPressed becomes true and down is
        // stored. In frame 2 the raw control is still down, so there is no edge. In frame 3 the
        // raw control is up and the stored one is down, so WasReleased becomes true.
        m_PlayerActions.Fire.WasPressed = false;
        m_PlayerActions.Fire.WasReleased = false;
        // The else-if keeps WasPressed and WasReleased from both being true, since one raw sample
        // can differ from the stored value in only one direction.
        if (m_PlayerActions.m_Fire.IsPressed && !m_PlayerActions.Fire.IsPressed)
        {
            m_PlayerActions.Fire.WasPressed = true;
        }
        else if (!m_PlayerActions.m_Fire.IsPressed && m_PlayerActions.Fire.IsPressed)
        {
            m_PlayerActions.Fire.WasReleased = true;
        }
        // The raw state must be stored after the comparisons. Copying it first would make raw and
        // stored always equal, and no edge would ever fire.
        m_PlayerActions.Fire.IsPressed = m_PlayerActions.m_Fire.IsPressed;

        // For aiming, as for every block below, IsPressed stays true on every frame the raw
        // control is held, while each edge flag is true on one frame only.
        m_PlayerActions.AimDownSight.WasPressed = false;
        m_PlayerActions.AimDownSight.WasReleased = false;
        if (m_PlayerActions.m_AimDownSight.IsPressed && !m_PlayerActions.AimDownSight.IsPressed)
        {
            m_PlayerActions.AimDownSight.WasPressed = true;
        }
        else if (!m_PlayerActions.m_AimDownSight.IsPressed && m_PlayerActions.AimDownSight.IsPressed)
        {
            m_PlayerActions.AimDownSight.WasReleased = true;
        }
        m_PlayerActions.AimDownSight.IsPressed = m_PlayerActions.m_AimDownSight.IsPressed;

        // A firing-mode press gives exactly one WasPressed frame however long it is held, so a
        // reader acting on that flag steps once per press.
        m_PlayerActions.NextFiringMode.WasPressed = false;
        m_PlayerActions.NextFiringMode.WasReleased = false;
        if (m_PlayerActions.m_NextFiringMode.IsPressed && !m_PlayerActions.NextFiringMode.IsPressed)
        {
            m_PlayerActions.NextFiringMode.WasPressed = true;
        }
        else if (!m_PlayerActions.m_NextFiringMode.IsPressed && m_PlayerActions.NextFiringMode.IsPressed)
        {
            m_PlayerActions.NextFiringMode.WasReleased = true;
        }
        m_PlayerActions.NextFiringMode.IsPressed = m_PlayerActions.m_NextFiringMode.IsPressed;

        // Sprint, jump, crouch and prone follow the same three steps: clear the edges, compare raw
        // with stored, then store raw.
        m_PlayerActions.Sprint.WasPressed = false;
        m_PlayerActions.Sprint.WasReleased = false;
        if (m_PlayerActions.m_Sprint.IsPressed && !m_PlayerActions.Sprint.IsPressed)
        {
            m_PlayerActions.Sprint.WasPressed = true;
        }
        else if (!m_PlayerActions.m_Sprint.IsPressed && m_PlayerActions.Sprint.IsPressed)
        {
            m_PlayerActions.Sprint.WasReleased = true;
        }
        m_PlayerActions.Sprint.IsPressed = m_PlayerActions.m_Sprint.IsPressed;

        m_PlayerActions.Jump.WasPressed = false;
        m_PlayerActions.Jump.WasReleased = false;
        if (m_PlayerActions.m_Jump.IsPressed && !m_PlayerActions.Jump.IsPressed)
        {
            m_PlayerActions.Jump.WasPressed = true;
        }
        else if (!m_PlayerActions.m_Jump.IsPressed && m_PlayerActions.Jump.IsPressed)
        {
            m_PlayerActions.Jump.WasReleased = true;
        }
        m_PlayerActions.Jump.IsPressed = m_PlayerActions.m_Jump.IsPressed;

        m_PlayerActions.Crouch.WasPressed = false;
        m_PlayerActions.Crouch.WasReleased = false;
        if (m_PlayerActions.m_Crouch.IsPressed && !m_PlayerActions.Crouch.IsPressed)
        {
            m_PlayerActions.Crouch.WasPressed = true;
        }
        else if (!m_PlayerActions.m_Crouch.IsPressed && m_PlayerActions.Crouch.IsPressed)
        {
            m_PlayerActions.Crouch.WasReleased = true;
        }
        m_PlayerActions.Crouch.IsPressed = m_PlayerActions.m_Crouch.IsPressed;

        m_PlayerActions.Prone.WasPressed = false;
        m_PlayerActions.Prone.WasReleased = false;
        if (m_PlayerActions.m_Prone.IsPressed && !m_PlayerActions.Prone.IsPressed)
        {
            m_PlayerActions.Prone.WasPressed = true;
        }
        else if (!m_PlayerActions.m_Prone.IsPressed && m_PlayerActions.Prone.IsPressed)
        {
            m_PlayerActions.Prone.WasReleased = true;
        }
        m_PlayerActions.Prone.IsPressed = m_PlayerActions.m_Prone.IsPressed;

        m_PlayerActions.Gangsta.WasPressed = false;
        m_PlayerActions.Gangsta.WasReleased = false;
        if (m_PlayerActions.m_Gangsta.IsPressed && !m_PlayerActions.Gangsta.IsPressed)
        {
            m_PlayerActions.Gangsta.WasPressed = true;
        }
        else if (!m_PlayerActions.m_Gangsta.IsPressed && m_PlayerActions.Gangsta.IsPressed)
        {
            m_PlayerActions.Gangsta.WasReleased = true;
        }
        m_PlayerActions.Gangsta.IsPressed = m_PlayerActions.m_Gangsta.IsPressed;

        // If the stored state and the raw state already agree on the first Update, no edge is
        // reported for that control.
        m_PlayerActions.Interact.WasPressed = false;
        m_PlayerActions.Interact.WasReleased = false;
        if (m_PlayerActions.m_Interact.IsPressed && !m_PlayerActions.Interact.IsPressed)
        {
            m_PlayerActions.Interact.WasPressed = true;
        }
        else if (!m_PlayerActions.m_Interact.IsPressed && m_PlayerActions.Interact.IsPressed)
        {
            m_PlayerActions.Interact.WasReleased = true;
        }
        m_PlayerActions.Interact.IsPressed = m_PlayerActions.m_Interact.IsPressed;

        m_PlayerActions.Reload.WasPressed = false;
        m_PlayerActions.Reload.WasReleased = false;
        if (m_PlayerActions.m_Reload.IsPressed && !m_PlayerActions.Reload.IsPressed)
        {
            m_PlayerActions.Reload.WasPressed = true;
        }
        else if (!m_PlayerActions.m_Reload.IsPressed && m_PlayerActions.Reload.IsPressed)
        {
            m_PlayerActions.Reload.WasReleased = true;
        }
        m_PlayerActions.Reload.IsPressed = m_PlayerActions.m_Reload.IsPressed;

        m_PlayerActions.Holster.WasPressed = false;
        m_PlayerActions.Holster.WasReleased = false;
        if (m_PlayerActions.m_Holster.IsPressed && !m_PlayerActions.Holster.IsPressed)
        {
            m_PlayerActions.Holster.WasPressed = true;
        }
        else if (!m_PlayerActions.m_Holster.IsPressed && m_PlayerActions.Holster.IsPressed)
        {
            m_PlayerActions.Holster.WasReleased = true;
        }
        m_PlayerActions.Holster.IsPressed = m_PlayerActions.m_Holster.IsPressed;

        m_PlayerActions.OpenMap.WasPressed = false;
        m_PlayerActions.OpenMap.WasReleased = false;
        if (m_PlayerActions.m_OpenMap.IsPressed && !m_PlayerActions.OpenMap.IsPressed)
        {
            m_PlayerActions.OpenMap.WasPressed = true;
        }
        else if (!m_PlayerActions.m_OpenMap.IsPressed && m_PlayerActions.OpenMap.IsPressed)
        {
            m_PlayerActions.OpenMap.WasReleased = true;
        }
        m_PlayerActions.OpenMap.IsPressed = m_PlayerActions.m_OpenMap.IsPressed;

        m_PlayerActions.PlaceMarker.WasPressed = false;
        m_PlayerActions.PlaceMarker.WasReleased = false;
        if (m_PlayerActions.m_PlaceMarker.IsPressed && !m_PlayerActions.PlaceMarker.IsPressed)
        {
            m_PlayerActions.PlaceMarker.WasPressed = true;
        }
        else if (!m_PlayerActions.m_PlaceMarker.IsPressed && m_PlayerActions.PlaceMarker.IsPressed)
        {
            m_PlayerActions.PlaceMarker.WasReleased = true;
        }
        m_PlayerActions.PlaceMarker.IsPressed = m_PlayerActions.m_PlaceMarker.IsPressed;

        // Each slot control keeps its own stored state, so pressing two slot keys in the same
        // frame sets WasPressed on both. Any choice between them is left to the readers.
        m_PlayerActions.PrimarySlot.WasPressed = false;
        m_PlayerActions.PrimarySlot.WasReleased = false;
        if (m_PlayerActions.m_PrimarySlot.IsPressed && !m_PlayerActions.PrimarySlot.IsPressed)
        {
            m_PlayerActions.PrimarySlot.WasPressed = true;
        }
        else if (!m_PlayerActions.m_PrimarySlot.IsPressed && m_PlayerActions.PrimarySlot.IsPressed)
        {
            m_PlayerActions.PrimarySlot.WasReleased = true;
        }
        m_PlayerActions.PrimarySlot.IsPressed = m_PlayerActions.m_PrimarySlot.IsPressed;

        m_PlayerActions.SecondarySlot.WasPressed = false;
        m_PlayerActions.SecondarySlot.WasReleased = false;
        if (m_PlayerActions.m_SecondarySlot.IsPressed && !m_PlayerActions.SecondarySlot.IsPressed)
        {
            m_PlayerActions.SecondarySlot.WasPressed = true;
        }
        else if (!m_PlayerActions.m_SecondarySlot.IsPressed && m_PlayerActions.SecondarySlot.IsPressed)
        {
            m_PlayerActions.SecondarySlot.WasReleased = true;
        }
        m_PlayerActions.SecondarySlot.IsPressed = m_PlayerActions.m_SecondarySlot.IsPressed;

        m_PlayerActions.ThirdSlot.WasPressed = false;
        m_PlayerActions.ThirdSlot.WasReleased = false;
        if (m_PlayerActions.m_ThirdSlot.IsPressed && !m_PlayerActions.ThirdSlot.IsPressed)
        {
            m_PlayerActions.ThirdSlot.WasPressed = true;
        }
        else if (!m_PlayerActions.m_ThirdSlot.IsPressed && m_PlayerActions.ThirdSlot.IsPressed)
        {
            m_PlayerActions.ThirdSlot.WasReleased = true;
        }
        m_PlayerActions.ThirdSlot.IsPressed = m_PlayerActions.m_ThirdSlot.IsPressed;

        m_PlayerActions.GrenadeSlot.WasPressed = false;
        m_PlayerActions.GrenadeSlot.WasReleased = false;
        if (m_PlayerActions.m_GrenadeSlot.IsPressed && !m_PlayerActions.GrenadeSlot.IsPressed)
        {
            m_PlayerActions.GrenadeSlot.WasPressed = true;
        }
        else if (!m_PlayerActions.m_GrenadeSlot.IsPressed && m_PlayerActions.GrenadeSlot.IsPressed)
        {
            m_PlayerActions.GrenadeSlot.WasReleased = true;
        }
        m_PlayerActions.GrenadeSlot.IsPressed = m_PlayerActions.m_GrenadeSlot.IsPressed;

        m_PlayerActions.ToggleDualWield.WasPressed = false;
        m_PlayerActions.ToggleDualWield.WasReleased = false;
        if (m_PlayerActions.m_ToggleDualWield.IsPressed && !m_PlayerActions.ToggleDualWield.IsPressed)
        {
            m_PlayerActions.ToggleDualWield.WasPressed = true;
        }
        else if (!m_PlayerActions.m_ToggleDualWield.IsPressed && m_PlayerActions.ToggleDualWield.IsPressed)
        {
            m_PlayerActions.ToggleDualWield.WasReleased = true;
        }
        m_PlayerActions.ToggleDualWield.IsPressed = m_PlayerActions.m_ToggleDualWield.IsPressed;

        // A control added to PlayerActions gets edge flags from this method only if a matching
        // block is added here.
        m_PlayerActions.Inventory.WasPressed = false;
        m_PlayerActions.Inventory.WasReleased = false;
        if (m_PlayerActions.m_Inventory.IsPressed && !m_PlayerActions.Inventory.IsPressed)
        {
            m_PlayerActions.Inventory.WasPressed = true;
        }
        else if (!m_PlayerActions.m_Inventory.IsPressed && m_PlayerActions.Inventory.IsPressed)
        {
            m_PlayerActions.Inventory.WasReleased = true;
        }
        m_PlayerActions.Inventory.IsPressed = m_PlayerActions.m_Inventory.IsPressed;

        m_PlayerActions.Catchphrase.WasPressed = false;
        m_PlayerActions.Catchphrase.WasReleased = false;
        if (m_PlayerActions.m_Catchphrase.IsPressed && !m_PlayerActions.Catchphrase.IsPressed)
        {
            m_PlayerActions.Catchphrase.WasPressed = true;
        }
        else if (!m_PlayerActions.m_Catchphrase.IsPressed && m_PlayerActions.Catchphrase.IsPressed)
        {
            m_PlayerActions.Catchphrase.WasReleased = true;
        }
        m_PlayerActions.Catchphrase.IsPressed = m_PlayerActions.m_Catchphrase.IsPressed;

        // BandageHeal and MedkitHeal are tracked separately, so holding one does not suppress an
        // edge on the other.
        m_PlayerActions.BandageHeal.WasPressed = false;
        m_PlayerActions.BandageHeal.WasReleased = false;
        if (m_PlayerActions.m_BandageHeal.IsPressed && !m_PlayerActions.BandageHeal.IsPressed)
        {
            m_PlayerActions.BandageHeal.WasPressed = true;
        }
        else if (!m_PlayerActions.m_BandageHeal.IsPressed && m_PlayerActions.BandageHeal.IsPressed)
        {
            m_PlayerActions.BandageHeal.WasReleased = true;
        }
        m_PlayerActions.BandageHeal.IsPressed = m_PlayerActions.m_BandageHeal.IsPressed;

        m_PlayerActions.MedkitHeal.WasPressed = false;
        m_PlayerActions.MedkitHeal.WasReleased = false;
        if (m_PlayerActions.m_MedkitHeal.IsPressed && !m_PlayerActions.MedkitHeal.IsPressed)
        {
            m_PlayerActions.MedkitHeal.WasPressed = true;
        }
        else if (!m_PlayerActions.m_MedkitHeal.IsPressed && m_PlayerActions.MedkitHeal.IsPressed)
        {
            m_PlayerActions.MedkitHeal.WasReleased = true;
        }
        m_PlayerActions.MedkitHeal.IsPressed = m_PlayerActions.m_MedkitHeal.IsPressed;
    }

    /// <summary>
    /// Plain holder of a held flag and a pressed flag, both starting false.
    /// </summary>
    public class Button
    {
        public bool isHolding = false;
        public bool wasPressed = false;
    }
}
