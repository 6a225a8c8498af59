/*
 * Runs the client side of the match state machine. The server sends a byte payload whose first
 * byte is the new GameState. GameStateChanged reads the rest of the payload according to that
 * state, drives countdown, flight, doors, timers and round or game results through the
 * PhotonServerHandler and the UI, then records the state. Run must be called every frame so the
 * countdown or voting timer ticks while that state is current. CurrentGameState and UIHandler are
 * static, so every instance shares them, and most UI calls check UIHandler for null first.
 * RingSettings holds the ring timing arrays that are passed on to the server handler.
 */
using ExitGames.Client.Photon;
using Landfall.TABG;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;
namespace Landfall.Network
{
    /// <summary>
    /// Read-only from outside after construction; the arrays are stored by reference, not copied.
    /// </summary>
    public class RingSettings
    {
        public float SpawnWaitTime { get; private set; }
        public float BaseTime { get; private set; }
        public float[] Sizes { get; private set; }
        public float[] Speeds { get; private set; }

        public RingSettings(float waitUntilSpawn, float[] sizes, float[] speeds, float baseTime)
        {
            SpawnWaitTime = waitUntilSpawn;
            Sizes = sizes;
            Speeds = speeds;
            BaseTime = baseTime;
        }
    }

    //THIS CLASS IS HANDLING LOCAL GAME STATES;
    public class ClientGameHandler
    {
        /// <summary>
        /// Static, so constructing any new handler resets it to WaitingForPlayers for every reader.
        /// </summary>
        public static GameState CurrentGameState { get; private set; }
        public static GameUIHandler UIHandler { get; private set; }

        public static void AssignGameUIHandler(GameUIHandler handler) => UIHandler = handler;

        private PhotonServerHandler m_ServerHandler;
        private MarkerHandler m_MarkerHandler;

        /// <summary>
        /// Default only; StartCountDown overwrites it with the value sent by the server.
        /// </summary>
        private float COUNT_DOWN = 20f;
        private float m_CountDownTick;
        private float m_VotingTick;

        private RingSettings m_RingSettings;

        public ClientGameHandler(PhotonServerHandler serverHandler)
        {
            m_ServerHandler = serverHandler;
            CurrentGameState = GameState.WaitingForPlayers;
            // Looked up in the scene once at construction; every marker call goes through this
            // reference.
            m_MarkerHandler = GameObject.FindObjectOfType<MarkerHandler>();
        }

        /// <summary>
        /// Uses Time.deltaTime, so it must run once per frame for the timers to follow real time.
        /// Nothing clamps the ticks, so they keep falling below zero until the state changes.
        /// </summary>
        public void Run()
        {
            if(CurrentGameState == GameState.CountDown)
            {
                m_CountDownTick -= Time.deltaTime;

                if (UIHandler != null)
                {
                    UIHandler.OnCountdownTick(m_CountDownTick);
                }
            }

            if(CurrentGameState == GameState.Voting)
            {
                m_VotingTick -= Time.deltaTime;

                if (UIHandler != null)
                {
                    UIHandler.OnCustomTick("VOTING ENDS IN: ", m_VotingTick);
                }
            }
        }

        /// <summary>
        /// Payload after the state byte: CountDown carries one float; Flying carries six floats for
        /// start and end, a time-of-day float and a special round byte; Started may carry an Int32
        /// round time in Bomb mode; RoundOver carries a winning team byte and a cause byte; Ended
        /// carries a winning team byte. The reads must stay in this order or later fields are
        /// misread.
        /// </summary>
        public void GameStateChanged(byte[] gamestateData)
        {
            GameState newGameState;
            using (var reader = new BinaryReader(new MemoryStream(gamestateData)))
            {
                newGameState = (GameState)reader.ReadByte();
                Debug.Log("Game State Changed! Old" + CurrentGameState + " NEW: " + newGameState);
                var mode = PhotonServerHandler.instance.CurrentGameMode;
                switch (newGameState)
                {
                    case GameState.WaitingForPlayers:
                        {
                            // CurrentGameState still holds the previous state here, because it is
                            // only assigned after the switch; this is how an interrupted countdown
                            // is detected.
                            if (CurrentGameState == GameState.CountDown)
                            {
                                //We where counting down, so need to stop!
                                StopCountDown();
                            }

                            if (UIHandler != null)
                            {
                                if (m_ServerHandler.CurrentGameMode != GameMode.Deception)
                                {
                                    UIHandler.OnWaitingForPlayers();
                                }
                                else
                                {
                                    UIHandler.OnShowRoomCode();
                                }
                            }

                            // The null-conditional calls here and below let these scene event
                            // objects be absent.
                            GM_CustomEvent.instance?.DoCustomEventWithTag("EnterLobby");
                        }
                        break;
                    case GameState.CountDown:
                        {
                            var countDown = reader.ReadSingle();
                            StartCountDown(countDown);
                            GM_RoundStart.instance?.DoRoundStart(string.Empty);
                        }
                        break;
                    case GameState.Flying:
                        {
                            Vector3 start;
                            start.x = reader.ReadSingle();
                            start.y = reader.ReadSingle();
                            start.z = reader.ReadSingle();
                            Vector3 end;
                            end.x = reader.ReadSingle();
                            end.y = reader.ReadSingle();
                            end.z = reader.ReadSingle();

                            var time = reader.ReadSingle();
                            m_ServerHandler.UpdateTimeOfDay(time);

                            var specialRoundIndex = reader.ReadByte();
                            var match = TABGLootPresetDatabase.Instance.GetMatchModifier(specialRoundIndex);
                            if (match != null)
                            {
                                // A modifier with Index 0 shows no banner, and a null lookup skips
                                // the whole block.
                                if (match.Index != 0 && UIHandler != null)
                                {
                                    // Like the other UI calls, UIHandler is null checked
                                    // here.
                                    UIHandler.GetComponentInChildren<SpecialRoundUI>().PlaySpecialRound(match.ModifierTitle, match.ModifierDescription, match.Icon);
                                }
                            }
                            StopCountDown();
                            StartFlying(start, end);
                            // The client never stores Flying: once the plane starts,
                            // CurrentGameState becomes Started after this message.
                            newGameState = GameState.Started;

                            ResultsStats.GameStarted((byte)m_ServerHandler.GetTeamsAlive());
                        }
                        break;
                    case GameState.OpenDoors:
                        {
                            StopCountDown();
                            OpenDoors();
                            // Same as Flying: the doors open and the stored state becomes Started.
                            newGameState = GameState.Started;
                        }
                        break;
                    case GameState.Started:
                        {
                            StopCountDown();
                            // PeekChar returns -1 at the end of the stream, so the round time is
                            // read only when the server appended it; a payload holding just the
                            // state byte skips it.
                            if (mode == GameMode.Bomb && reader.PeekChar() != -1)
                            {
                                // Sent as an Int32 and widened to float for the timer.
                                var time = (float)reader.ReadInt32();
                                GM_Timer.instance.SetTimer(time, "RoundTime");
                            }

                            GM_ActionStart.instance?.DoActionStart();

                            ResultsStats.GameStarted((byte)m_ServerHandler.GetTeamsAlive());
                        }
                        break;
                    case GameState.RoundOver:
                        {
                            var winningTeam = reader.ReadByte();
                            var cause = (RoundOverCause)reader.ReadByte();
                            Debug.LogError("Round Over Team: " + winningTeam + " Win!");

                            m_ServerHandler.RoundOver(cause);

                            GM_Timer.instance.SetTimer(0f, "RoundOver");


                            // The local player's group index is compared with the winning team
                            // byte; a match fires the win event, and anything else fires the lose
                            // event.
                            if (m_ServerHandler.LocalPlayer.GroupIndex == winningTeam)
                            {
                                GM_WinRound.instance?.DoWinRound(string.Empty);
                            } else
                            {
                                GM_LoseRound.instance?.DoLoseRound(string.Empty);
                            }


                        }
                        break;
                    case GameState.Ended:
                        {
                            var winningTeam = reader.ReadByte();
                            m_ServerHandler.EndGame(winningTeam);

                            if (m_ServerHandler.LocalPlayer.GroupIndex == winningTeam)
                            {
                                GM_WinGame.instance?.DoWinGame(string.Empty);
                            } else
                            {
                                GM_LoseGame.instance?.DoLoseGame(string.Empty);
                            }
                            
                        }
                        break;

                }
            }
            //Gamestate is changed, update the gamestate
            CurrentGameState = newGameState;
           
        }


        private void StartFlying(Vector3 start, Vector3 end)
        {
            m_ServerHandler.StartFlying(start, end);
        }

        private void OpenDoors()
        {
            Debug.Log("Opening Doors...");
            m_ServerHandler.OpenDoors();
        }

       
        /// <summary>
        /// COUNT_DOWN and the live tick both take the server value; Run then lowers m_CountDownTick
        /// each frame.
        /// </summary>
        private void StartCountDown(float cd)
        {
            COUNT_DOWN = cd;

            m_CountDownTick = COUNT_DOWN;

            if (UIHandler != null)
            {
                UIHandler.OnCountdownStart(m_CountDownTick);
            }
        }
        /// <summary>
        /// Only notifies the UI. The tick stops moving because Run lowers it only while the state
        /// is CountDown.
        /// </summary>
        private void StopCountDown()
        {
            if (UIHandler != null)
            {
                UIHandler.OnCountdownStop();
            }
        }

        /// <summary>
        /// Resets the tick to the given value without changing the state, and restarts the UI
        /// countdown from that value.
        /// </summary>
        public void ForceTick(float tick)
        {
            m_CountDownTick = tick;

            if (UIHandler != null)
            {
                UIHandler.OnCountdownStart(m_CountDownTick);
            }
        }

        public void Restart()
        {
            UIHandler.ResetUI();
        }

        public void SetRingSettings(float timeBeforeFirstRing, float[] ringTimes, float[] ringSpeeds, float baseTime)
        {
            // The ringTimes argument becomes RingSettings.Sizes; the settings are kept and passed
            // straight to SpawnRingIn.
            m_RingSettings = new RingSettings(timeBeforeFirstRing, ringTimes, ringSpeeds, baseTime);
            m_ServerHandler.SpawnRingIn(m_RingSettings);
        }

        /// <summary>
        /// Sets the state directly with no payload, so no countdown, flight or result logic runs.
        /// Only WaitingForPlayers refreshes the UI; the other listed states do nothing here.
        /// </summary>
        public void ForceGameState(GameState currentGameState)
        {
            CurrentGameState = currentGameState;
            switch (CurrentGameState)
            {
                case GameState.WaitingForPlayers:
                    {
                        if (UIHandler != null)
                        {
                            if (m_ServerHandler.CurrentGameMode != GameMode.Deception)
                            {
                                UIHandler.OnWaitingForPlayers();
                            }
                            else
                            {
                                UIHandler.OnShowRoomCode();
                            }
                        }
                    }
                    break;
                case GameState.CountDown:
                    {
                    
                    }
                    break;
                case GameState.Flying:
                    {
                    
                    }
                    break;
                case GameState.Started:
                    {
                    
                    }
                    break;

                case GameState.Ended:
                    {
                    
                    }
                    break;
            }
        }

        public void OnMarkerAdded(TABGPlayerClient player, Vector3 pos, Vector3 normal, MarkerType type)
        {
            // MarkerType values other than Ping and Marker are ignored.
            switch (type)
            {
                case MarkerType.Ping:
                    m_MarkerHandler.AddNetworkPingMarker(player, pos, normal);
                    break;
                case MarkerType.Marker:
                    m_MarkerHandler.AddNetworkMarker(player, pos, normal);
                    break;
            }
        }

        public void OnMarkerRemoved(byte index)
        {
            m_MarkerHandler.RemoveNetworkMarker(index);
        }

        public void ConnectionProblem()
        {
            // Uses Unity's object truth test, so a destroyed UI handler is skipped as well as a
            // null one.
            if (UIHandler)
            {
                UIHandler.OnConnectionProblem();
            }
        }

        public void ConnectionProblemSolved()
        {
            if (UIHandler)
            {
                UIHandler.OnConnectionProblemSolved();
            }
        }
    }
}
