/*
 * A sound data asset that names an FMOD event.
 */
namespace Sonigon
{
    public interface ISoundDataFmodEvent
    {
        string GetFmodEventPath();
    }
}
