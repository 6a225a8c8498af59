/*
 * Keeps one FMOD music instance for each registered player, built from that player's music kit,
 * and plays it only while the held item is in G mode. Instances share a timeline position: a
 * starting instance seeks to the position of the first instance already playing, or to the last
 * saved position when none is, so the voices stay in step. UpdateSound starts or stops a
 * registered player's instance from the held item's flag, UnregisterPlayer releases it, Update
 * moves each instance to its player's hip, and OnDestroy releases them all.
 */
using FMOD.Studio;
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles gangsta sound
/// </summary>
public class GangstaModeHandler : GlobalInstance<GangstaModeHandler>
{
    /// <summary>
    /// Lookups by player act on the first matching entry.
    /// </summary>
    private List<PlayerSoundInfo> m_soundInfos = new List<PlayerSoundInfo>();
    /// <summary>
    /// The last saved timeline position (FMOD milliseconds), used when no instance is playing.
    /// </summary>
    private int m_soundTime;

    public override void OnDestroy()
    {
        ReleaseAndStopAllVoices();
        base.OnDestroy();
    }

    public void ReleaseAndStopAllVoices()
    {
        if (m_soundInfos != null)
        {
            for (int i = 0; i < m_soundInfos.Count; i++)
            {
                if (m_soundInfos[i] != null)
                {
                    if (m_soundInfos[i].m_soundInstance.isValid())
                    {
                        // Release destroys the instance only once it has stopped, so the fade-out
                        // below can still play; the list itself is kept.
                        m_soundInfos[i].m_soundInstance.release();
                        m_soundInfos[i].m_soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    }
                }
            }
        }
    }

    public void RegisterNewPlayer(Player player)
    {
        MusicKit musicKit = null;
        // In a network match the kit comes from the player's NetworkPlayer equipables; offline it
        // comes from the equipped-music title data.
        if (Landfall.Network.PhotonServerConnector.IsNetworkMatch)
        {
            if (player)
            {
                Landfall.Network.NetworkPlayer np = player.GetComponent<Landfall.Network.NetworkPlayer>();
                if (np)
                {
                    musicKit = EquipableDatabase.GetItem(np.m_Player.GetEquipable(EquipableType.Music, PlayfabKeys.STANDARD_MUSIC), EquipableType.Music) as MusicKit;
                }
            }
        }
        else
        {
            musicKit = EquipableDatabase.GetItem(PlayFabManager.GetPlayerTitleData(PlayfabKeys.EQUIPED_MUSIC_KEY), EquipableType.Music) as MusicKit;
        }

        if (player == null)
        {
            return;
        }
        // Players holding nothing, or holding an item with no sound event, are not registered.
        if (player.m_holding == null || string.IsNullOrEmpty(player.m_holding?.soundEvent))
        {
            return;
        }

        // A failed kit lookup gets no instance.
        if (musicKit == null)
        {
            return;
        }
        // The instance is created before the G-mode check, so a player holding a non-G-mode item
        // is still registered with a stopped instance that UpdateSound can start later.
        EventInstance t_soundInstance = RuntimeManager.CreateInstance(musicKit.soundEvent);

        if (!string.IsNullOrEmpty(player.m_holding.soundEvent))
        {
            PlayerSoundInfo newInfo = new PlayerSoundInfo()
            {
                m_player = player,
                m_soundInstance = t_soundInstance,
                kit = musicKit
            };
            m_soundInfos.Add(newInfo);
        }

        if (!player.m_holding.isGMode)
        {
            return;
        }

        if (!string.IsNullOrEmpty(player.m_holding.soundEvent))
        {
            PlaySound(t_soundInstance);
        }
    }

    private int GetCurrentSoundTime()
    {
        for (int i = 0; i < m_soundInfos.Count; i++)
        {
            // The first playing instance supplies the position; one at 12000 ms makes a newly
            // started instance begin at 12000 ms too.
            m_soundInfos[i].m_soundInstance.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
            if (state == FMOD.Studio.PLAYBACK_STATE.PLAYING)
            {
                m_soundInfos[i].m_soundInstance.getTimelinePosition(out int position);
                return position;
            }
        }

        return m_soundTime;
    }

    public void UnregisterPlayer(Player player)
    {
        for (int i = 0; i < m_soundInfos.Count; i++)
        {
            if (m_soundInfos[i].m_player == player)
            {
                // Removing the last entry saves its position, so the next player to start resumes
                // the track there rather than at zero.
                if (m_soundInfos.Count == 1)
                {
                    m_soundInfos[i].m_soundInstance.getTimelinePosition(out m_soundTime);
                }

                // Stops at once, unlike the fade-out in ReleaseAndStopAllVoices; the loop ends
                // after the first match.
                m_soundInfos[i].m_soundInstance.release();
                m_soundInfos[i].m_soundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                m_soundInfos.RemoveAt(i);
                break;
            }
        }
    }

    private void PlaySound(FMOD.Studio.EventInstance soundInstance)
    {
        m_soundTime = GetCurrentSoundTime();
        soundInstance.setTimelinePosition(m_soundTime);
        soundInstance.start();
    }

    public void UpdateSound(Player player)
    {
        int t_index = -1;
        for (int i = 0; i < m_soundInfos.Count; i++)
        {
            if (m_soundInfos[i].m_player == player)
            {
                t_index = i;
                break;
            }
        }
        // Players that were never registered are ignored.
        if (t_index == -1)
        {
            return;
        }

        if (player.m_holding.isGMode)
        {
            PlaySound(m_soundInfos[t_index].m_soundInstance);
        }
        else
        {
            // Saving the position before stopping lets the next start resume near it when nothing
            // else is playing.
            m_soundInfos[t_index].m_soundInstance.getTimelinePosition(out m_soundTime);
            m_soundInfos[t_index].m_soundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    private void Update()
    {
        // Each instance follows its player's hip for 3D positioning.
        int count = m_soundInfos.Count;
        for (int i = 0; i < count; i++)
        {
            m_soundInfos[i].m_soundInstance.set3DAttributes((m_soundInfos[i].m_player.m_hip).transform.position.To3DAttributes());
        }
    }

    /// <summary>
    /// Ties a player to its music instance and kit.
    /// </summary>
    private class PlayerSoundInfo
    {
        public Player m_player;

        //Sound instance with all the voices
        public FMOD.Studio.EventInstance m_soundInstance;
        public MusicKit kit;
    }
}
