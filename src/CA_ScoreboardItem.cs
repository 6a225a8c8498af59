/*
 * Serializable data holding only a label string.
 */
using UnityEngine;


[System.Serializable]
public class CA_ScoreboardItem
{
    public string debugName;

}
