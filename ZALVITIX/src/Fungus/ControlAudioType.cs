/*
 * Lists five audio actions: play once, start, pause or stop a loop, and change volume.
 */
namespace Fungus
{
    public enum ControlAudioType
    {
        PlayOnce,
        PlayLoop,
        PauseLoop,
        StopLoop,
        ChangeVolume
    }
}
