using UnityEngine;

/// <summary>
/// Persistent host that pumps AntiCheatClient each frame and shuts it down on quit.
/// </summary>
public class ACDeinitialize : Singleton<ACDeinitialize>
{
    protected override void Awake()
    {
        base.Awake();
    }

    void Update()
    {
        AntiCheatClient.Update();
    }

    void OnApplicationQuit()
    {
        AntiCheatClient.Deinitialize();
    }
}
