/*
 * A sound data asset that supplies the integer value of an FMOD parameter.
 */
namespace Sonigon
{
    public interface ISoundDataParameterInt
    {
        int GetIntParameterValue();
    }
}
