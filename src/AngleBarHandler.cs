using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD angle bar: each active map marker shows as an icon placed along the bar by its bearing
/// from where the viewed player's camera looks.
/// </summary>
public class AngleBarHandler : MonoBehaviour
{
    public static AngleBarHandler Instance;

    /// <summary>
    /// One icon per marker slot, in the order of MarkerHandler.markers.
    /// </summary>
    public RectTransform[] markerIcons = new RectTransform[0];

    /// <summary>
    /// Width of the bar in UI units and the angle from its left to its right end.
    /// </summary>
    public float barWidth = 600f;

    public float degreesShown = 180f;

    private Marker[] m_Markers = new Marker[0];

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Takes the marker slots; the handler calls this after each change, so the icons take the markers' colours and
    /// initials here.
    /// </summary>
    public void SetMarkers(Marker[] markers)
    {
        m_Markers = markers;
        for (int i = 0; i < Mathf.Min(markerIcons.Length, markers.Length); i++)
        {
            if (!markers[i].active)
            {
                continue;
            }
            Image image = markerIcons[i].GetComponentInChildren<Image>(true);
            if (image)
            {
                image.color = markers[i].color;
            }
            TextMeshProUGUI initial = markerIcons[i].GetComponentInChildren<TextMeshProUGUI>(true);
            if (initial)
            {
                initial.text = markers[i].playerInitial;
            }
        }
    }

    private void Update()
    {
        Player player = Player.localPlayer ? Player.localPlayer : Player.spectatingPlayer;
        if (player == null)
        {
            return;
        }
        Transform view = player.m_playerCamera.transform;
        Vector3 forward = Vector3.ProjectOnPlane(view.forward, Vector3.up);
        for (int i = 0; i < markerIcons.Length; i++)
        {
            bool show = i < m_Markers.Length && m_Markers[i].active;
            if (show)
            {
                Vector3 toMarker = Vector3.ProjectOnPlane(m_Markers[i].position - view.position, Vector3.up);
                float angle = Vector3.SignedAngle(forward, toMarker, Vector3.up);
                show = Mathf.Abs(angle) <= degreesShown * 0.5f;
                markerIcons[i].anchoredPosition = new Vector2(angle / degreesShown * barWidth, markerIcons[i].anchoredPosition.y);
            }
            markerIcons[i].gameObject.SetActive(show);
        }
    }
}
