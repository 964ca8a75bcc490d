/*
 * Converts MessageAudioType to and from the lowercase strings "sfx", "music" and "ambient",
 * matching exactly and case-sensitively.
 */
namespace ZALVITIX.Core.Messages
{
    public static class MessageAudioTypeExtension
    {
        private const string _sfx = "sfx";
        private const string _music = "music";
        private const string _ambient = "ambient";

        public static string ConvertMessageAudioTypeToString(this MessageAudioType messageAudioType)
        {
            switch (messageAudioType)
            {
                case MessageAudioType.Ambient:
                    return _ambient;
                
                case MessageAudioType.Music:
                    return _music;
                
                case MessageAudioType.SFX:
                    return _sfx;
            }
            
            // Reached only by enum values outside the three cases above.
            return "";
        }

        public static MessageAudioType ConvertStringToMessageAudioType(string value)
        {
            switch (value)
            {
                case _sfx:
                    return MessageAudioType.SFX;
                
                case _ambient:
                    return MessageAudioType.Ambient;
                
                case _music:
                    return MessageAudioType.Music;
                
                // Any unknown, differently cased or null string falls back to Ambient, so "SFX"
                // converts to Ambient rather than SFX.
                default:
                    return MessageAudioType.Ambient;
            }
        }
    }
}
