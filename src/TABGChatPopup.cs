/*
 * Shows a speech bubble with a censored message for a few seconds. NewMessage sets the text, marks
 * the bubble Shown and kicks its PhysicsScaler. Update counts the time since the last message,
 * switches to Hidden after m_hangTime, and sets the scaler's target only when the state changes.
 * Once the scaler is asleep at zero scale the first child is switched off, and while shown the
 * bubble turns toward the local player's camera.
 */
using UnityEngine;
using TMPro;
using FMODUnity;

public class TABGChatPopup : MonoBehaviour
{
    public enum PopupState
    {
        Hidden,
        Shown
    }

    PopupState m_state;
    PopupState m_lastState;
    private float m_hangTime = 5f;
    float m_counter = 0;

    PhysicsScaler m_scaler;
    TextMeshPro m_text;

    DontBeRude m_DBR = new DontBeRude();

    [EventRef]
    public string talkEvent;

    private GameObject disabler;

    private void Awake()
    {
        m_scaler = GetComponent<PhysicsScaler>();
        m_text = GetComponentInChildren<TextMeshPro>();
        // Starts shrunk; both state fields default to Hidden, so the first Update sees no
        // transition.
        m_scaler.targetScale = 0f;
        disabler = transform.GetChild(0).gameObject;
    }

    public void NewMessage(string s)
    {
        // Censors by reference, so the altered string is what gets displayed.
        m_DBR.CensorString(ref s);
        // Resetting the counter gives each new message a full m_hangTime, 5 seconds by default,
        // before hiding.
        m_counter = 0;
        m_text.text = s;
        m_state = PopupState.Shown;

        m_scaler.AddForce(1);

        RuntimeManager.PlayOneShot(talkEvent, transform.position);
    }

    private void Update()
    {
        m_counter += Time.deltaTime;

        if(m_counter > m_hangTime)
        {
            m_state = PopupState.Hidden;
        }

        // Comparing with m_lastState sets the target once per change rather than every frame.
        if (m_state == PopupState.Hidden && m_lastState != PopupState.Hidden)
        {
            m_scaler.targetScale = 0f;
        }
        else if (m_state == PopupState.Shown && m_lastState != PopupState.Shown)
        {
            m_scaler.targetScale = 1f;
        }

        // The child is turned off only once the scaler has settled at zero, so the shrink
        // animation stays visible until it finishes.
        if (m_scaler.IsSleeping == true && m_scaler.targetScale == 0f)
        {
            if (disabler.activeSelf)
            {
                disabler.SetActive(false);
            }
        }
        else
        {
            if (!disabler.activeSelf)
            {
                disabler.SetActive(true);
            }

            if (m_state == PopupState.Shown )
            {
                LookAtCam();
            }
        }
        
        m_lastState = m_state;
    }

    void LookAtCam()
    {
        if (Player.localPlayer)
        {
            transform.LookAt(Player.localPlayer.m_playerCamera.transform);
        }
    }
}
