/*
 * Empty marker that lets the chat find its input root under the inventory UI.
 */
using UnityEngine;

public class TABGInputTag : MonoBehaviour
{
}
