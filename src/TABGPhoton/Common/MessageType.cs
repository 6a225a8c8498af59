/*
 * Message kinds stored as a byte; Both, the only value, is 0.
 */
namespace TABGPhoton.Common
{
    public enum MessageType : byte
    {
        Both
    }
}
