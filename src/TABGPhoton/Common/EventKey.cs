/*
 * Byte keys of custom event data; CustomEventContent is key 17.
 */
namespace TABGPhoton.Common
{
    public enum EventKey : byte
    {
        CustomEventContent = 17
    }
}
