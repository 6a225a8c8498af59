/*
 * Join progress values, stored as int: Searching 0, Created 1, Joined 2.
 */
namespace Landfall.Network
{
    public enum JoinState
    {
        Searching,
        Created,
        Joined
    }
}
