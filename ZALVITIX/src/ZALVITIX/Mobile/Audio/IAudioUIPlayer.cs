/*
 * Plays a UI sound effect given as an AudioUISFX value.
 */
namespace ZALVITIX.Mobile.Audio
{
    public interface IAudioUIPlayer
    {
        void Play( AudioUISFX sound );
    }
}
