/*
 * Material kinds to choose from: the built-in Standard, Specular and Diffuse, the
 * pipeline-specific HDRP and LWRP, and Custom. Standard is 0, so it is the default.
 */
using Assets.WorldCreatorUnityBridge.Source.GottaGoFast.Configuration;
using Assets.WorldCreatorUnityBridge.Source.Util;
using UnityEditor;
using UnityEngine;
using UnityEngine.Networking;
using WorldCreator3.Util;
using WorldCreator3.Util.Serialization;

namespace Assets.WorldCreatorUnityBridge.Source;

public enum MaterialType
{
    Standard,
    Specular,
    Diffuse,
    HDRP,
    LWRP,
    Custom
}
