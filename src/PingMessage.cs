/*
 * Pairs a ping identifier with Time.time at the moment the message is created.
 */
using UnityEngine;

public class PingMessage
{
    public int Identifier { get; private set; }

    public float TimeStamp { get; private set; }

    public PingMessage(int identifier)
    {
        Identifier = identifier;
        // Time.time is scaled game time in seconds, so it follows Time.timeScale.
        TimeStamp = Time.time;
    }
}
