/// <summary>
/// Byte match phases, numbered in declaration order from WaitingForPlayers (0) to VotingOver (9).
/// </summary>
public enum GameState : byte
{
    WaitingForPlayers,
    CountDown,
    Flying,
    Started,
    Ended,
    OpenDoors,
    RoundOver,
    Intermission,
    Voting,
    VotingOver
}
