/*
 * Tags a rigidbody object with a player byte and an index byte, which only Init sets.
 */
using System;
using UnityEngine;

public class RigidBodyIndex : MonoBehaviour
{
    public byte Player { get; private set; }
    public byte Index { get; private set; }

    public void Init(byte p, byte i)
    {
        Player = p;
        Index = i;
    }
}
