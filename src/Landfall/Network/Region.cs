/*
 * Server regions numbered from 0 in declared order; Test is 4.
 */
namespace Landfall.Network
{
    public enum Region
    {
        US_WEST,
        US_EAST,
        EU,
        AS,
        Test
    }
}
