/*
 * Measures ping round-trip time by storing one PingMessage per identifier when a ping is sent.
 * When a reply with the same identifier arrives, it logs the elapsed milliseconds since that
 * message's TimeStamp and drops the entry. AddPingMessage must run before PingMessageRecieved for
 * the same identifier, or the reply is logged as an error.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PingHandler
{
    private static List<PingMessage> m_PingMessages = new List<PingMessage>();

    public static void AddPingMessage(int identifier)
    {
        var msg = new PingMessage(identifier);

        m_PingMessages.Add(msg);
    }

    public static void PingMessageRecieved(int identifier)
    {
        // Time.time is the time at the start of the frame, so the result can only be as fine as
        // the frame rate.
        float current = Time.time;

        // Find Ping Message
        var pingMessage = m_PingMessages.Find(p => p.Identifier == identifier);

        // Check its valid
        if (pingMessage == null)
        {
            Debug.LogError("Cannot find ping message with ID: " + identifier);
            return;
        }

        // Print out result
        float timeStamp = pingMessage.TimeStamp;
        // The difference is in seconds and is multiplied by 1000 for the log; for example, 0.045 s
        // prints as 45 ms.
        float differance = current - timeStamp;
        Debug.Log("Ping: " + (differance * 1000) + " ms");

        // Remove
        m_PingMessages.Remove(pingMessage);
    }
}
