/*
 * An empty MonoBehaviour with no fields or callbacks, so attaching it changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Sonigon
{
    public class SonigonAudioRaycaster : MonoBehaviour
    {

    }
}
