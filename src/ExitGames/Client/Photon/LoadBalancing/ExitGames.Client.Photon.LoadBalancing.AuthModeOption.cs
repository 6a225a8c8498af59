/*
 * Three authentication modes. Auth is 0, so it is the default.
 */
namespace ExitGames.Client.Photon.LoadBalancing;

public enum AuthModeOption
{
    Auth,
    AuthOnce,
    AuthOnceWss
}
