/// <summary>
/// Byte codes for Deception-mode events. None is 0 and means no event.
/// </summary>
public enum DeceptionGameModeTypes : byte
{
    None,
    TaskCompleted,
    VoteCast,
    EmergencyMeetingCalled,
    ReportDeadBody,
    StartGameButton
}
