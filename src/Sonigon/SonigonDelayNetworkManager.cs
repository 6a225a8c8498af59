/*
 * An empty MonoBehaviour with no fields or callbacks, so attaching it changes nothing at runtime.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Sonigon
{
    public class SonigonDelayNetworkManager : MonoBehaviour
    {
    }

}
