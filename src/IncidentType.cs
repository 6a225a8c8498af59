/// <summary>
/// Incident categories whose names join a group and a subtype with a double underscore, as in
/// misconduct__griefing. Values run from 0 to 10.
/// </summary>
public enum IncidentType
{
    cheating__tool_assist,
    cheating__botting,
    cheating__game_exploit,
    commended,
    fraud__charge_back,
    fraud__phishing,
    misconduct__disruptive_chat,
    misconduct__hate_speech,
    misconduct__sexual_harassment,
    misconduct__griefing,
    misconduct__name_tag
}
