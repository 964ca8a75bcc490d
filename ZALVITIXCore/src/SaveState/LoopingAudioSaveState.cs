/*
 * Holds the saved settings of a looping audio, its entity ID, message audio type, pitch and
 * volume, as plain settable properties.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Messages;

namespace ZALVITIX.Core.SaveState
{
    public class LoopingAudioSaveState : ISaveStateItem
    {
        public string SavedEntityID
        {
            get;
            set;
        }

        public MessageAudioType AudioType
        {
            get;
            set;
        }

        public float Pitch
        {
            get;
            set;
        }

        public float Volume
        {
            get;
            set;
        }
    }
}
