/*
 * Runs a player's text chat: it opens and closes the input field, filters and censors messages,
 * and sends them as speech popups or thrown message rocks. Only the instance with control wires up
 * the input field from the inventory UI, but every instance creates a popup that follows its head.
 * Update turns Return, Escape and Fire into opening, closing or submitting. Plain chat goes
 * through the Photon server handler, or straight to the local popup when there is none, and
 * incoming messages and throws arrive through NetworkShowChatMessage and ThrowNetworkMessage.
 */
using Landfall.Network;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;


public class TABGChat : MonoBehaviour
{
    TMPro.TMP_InputField m_input;
    GameObject m_rootInput;
    PhysicsScaler m_scaler;
    TABGChatPopup m_chatPopup;
    public GameObject m_preChatPopup;
    public GameObject m_rock;
    DontBeRude m_DBR = new DontBeRude();
    public enum InputState
    {
        Hidden,
        Shown
    }
    public float m_throwingForwardForce = 17f;
    public float m_throwingUpForce = 3f;
    bool m_submittedThisFrame;
    public InputState m_state;
    public LayerMask m_throwingMask;
    TABGInput.PlayerActions m_playerActions;
    Action<string> m_OnChatMsg;

    private EventSystem m_event
    {
        get
        {
            return EventSystem.current;
        }
    }

    /// <summary>
    /// This flag is static, so all instances share it; it is set while the local input field is
    /// open.
    /// </summary>
    public static bool inChat = false;
    private HasControl m_HasControl;
    private PhotonServerHandler m_ServerHandler;
    private static bool m_IsNetworkMatch;

    void Start()
    {
        m_playerActions = TABGInput.PlayerActions.Instance;
        m_HasControl = GetComponent<HasControl>();
        // Only the controlling instance gets the input field, so m_input, m_rootInput and m_scaler
        // stay null on other instances.
        if (m_HasControl.hasControl)
        {
            m_IsNetworkMatch = PhotonServerConnector.IsNetworkMatch;
            if (m_IsNetworkMatch)
            {
                m_ServerHandler = PhotonServerHandler.instance;
            }
            inChat = false;
            var inv = InventoryUI.instance;
            TABGInputTag obj = null;
            if (inv)
            {
                obj = inv.transform.GetComponentInChildren<TABGInputTag>();
            }
            if (obj)
            {
                m_rootInput = obj.gameObject;
                if (m_rootInput)
                {
                    m_input = m_rootInput.GetComponentInChildren<TMPro.TMP_InputField>();
                    m_input.onValueChanged.AddListener(OnValueChanged);
                    m_scaler = m_rootInput.GetComponentInParent<PhysicsScaler>();
                }
            }
        }
        m_chatPopup = Instantiate(m_preChatPopup, transform).GetComponent<TABGChatPopup>();
        m_chatPopup.GetComponent<FollowTransform>().target = GetComponentInChildren<Head>().transform;
        m_chatPopup.GetComponent<FollowTransform>().offset = new Vector3(0f, 1f, 0f);
    }

    void OnDeselect(string s)
    {
        HideInput();
    }

    void OnSubmit(bool talkingRock)
    {
        submitCounter = 0f;
        string msg = m_input.text;
        // The text goes to JTools before any filtering, and the same text then continues on to be
        // sent.
        JTools.HandleCommand(msg);
        // Dropping every '<' stops the text from forming TextMesh Pro rich-text tags; for example,
        // "a<b>c" becomes "ab>c". A message left empty is not sent, but the field is still cleared
        // and hidden.
        msg = RemoveHaxxFromString(msg);
        if (msg.Length > 0)
        {
            m_DBR.CensorString(ref msg);
            // Rock messages skip the chat listeners, which only receive plain chat.
            if (talkingRock)
            {
                RequestThrowMessage(msg);
            }
            else
            {
                // With no server handler, the message shows only in this player's own popup.
                if (m_ServerHandler)
                {
                    m_ServerHandler.SendChatMessage(msg);
                }
                else
                {
                    m_chatPopup.NewMessage(msg);
                }
                m_OnChatMsg?.Invoke(msg);
            }
        }
        m_input.text = "";
        HideInput();
        // While this flag is set, Update ignores Return; Update clears the flag at its end.
        m_submittedThisFrame = true;
    }

    public void ThrowNetworkMessage(Vector3 pos, Vector2 rot, string text, string parrotItemID)
    {
        StartCoroutine(NetworkThrowMessage(pos, rot, text, parrotItemID));
    }

    IEnumerator NetworkThrowMessage(Vector3 pos, Vector2 rot, string text, string parrotItemID)
    {
        // The throwing swing plays at once. After 0.2 seconds the rock spawns 0.3 units above the
        // given position, turned by the given pitch and yaw with no roll.
        GetComponentInChildren<HandRight>().transform.GetComponent<MeleeWeapon>().Attack(null, false, true);

        yield return new WaitForSeconds(0.2f);

        GameObject g = Instantiate(m_rock, pos + Vector3.up * 0.3f, Quaternion.Euler(new Vector3(rot.x, rot.y, 0)));
        g.GetComponent<TalkingRock>().Init(text, parrotItemID);

        // The throw forces and hit mask come from this component's own fields.
        TrejectoryCalculator traj = g.AddComponent<TrejectoryCalculator>();
        traj.forwardForce = m_throwingForwardForce;
        traj.upForce = m_throwingUpForce;
        traj.mask = m_throwingMask;
    }

    public void RequestThrowMessage(string text)
    {
        Transform hand = GetComponentInChildren<HandRight>().transform;
        hand.GetComponent<MeleeWeapon>().Attack(null, false, true);
        Transform cam = GetComponentInChildren<PlayerCamera>().transform;
        // Sends the hand position and camera forward to the server; without a server handler, only
        // the swing plays and no rock is thrown.
        if (m_ServerHandler)
        {
            m_ServerHandler.ClientRequestTalkingRockThrow(hand.position, cam.forward, text);
        }
    }

    void OnValueChanged(string s)
    {
        // Each keystroke nudges the PhysicsScaler above the input by 1.
        m_scaler.AddForce(1f);
    }

    void HideInput()
    {
        // Instances without control have no input field, so they return before touching it.
        if (!m_HasControl.hasControl)
        {
            return;
        }
        m_input.text = "";
        m_state = InputState.Hidden;
        m_event.SetSelectedGameObject(null);
        inChat = false;
    }

    void Update()
    {
        if (m_HasControl && !m_HasControl.hasControl)
        {
            return;
        }
        if (Player.IsInterface())
        {
            return;
        }
        submitCounter += Time.deltaTime;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            HideInput();
        }
        if (Input.GetKeyDown(KeyCode.Return) && !m_submittedThisFrame)
        {
            if (m_state == InputState.Shown)
            {
                OnSubmit(false);
            }
            else if (m_state == InputState.Hidden && !MapHandler.isMiniMap)
            {
                SelectChat();
            }
        }

        // Pressing Fire while the chat is open submits the text as a thrown rock.
        if (m_playerActions.Fire.WasPressed && m_state == InputState.Shown)
        {
            OnSubmit(true);
        }

        if (m_submittedThisFrame)
        {
            m_submittedThisFrame = false;
        }
    }

    private void SelectChat()
    {
        if (m_event.alreadySelecting && m_event.currentSelectedGameObject == m_rootInput)
            return;

        inChat = true;

        m_state = InputState.Shown;
        m_event.SetSelectedGameObject(null);
        m_event.SetSelectedGameObject(m_rootInput);
    }

    string RemoveHaxxFromString(string s)
    {
        string r = "";
        string t = s;

        foreach (char ch in t)
        {
            if (ch != '<')
            {
                r += ch;
            }
        }
        return r;
    }

    public void NetworkShowChatMessage(string msg)
    {
        m_chatPopup.NewMessage(msg);
    }

    float submitCounter;
    public void AddOnChatListener(Action<string> a)
    {
        m_OnChatMsg += a;
    }
    public void RemoveOnChatListener(Action<string> a)
    {
        m_OnChatMsg -= a;
    }
}
