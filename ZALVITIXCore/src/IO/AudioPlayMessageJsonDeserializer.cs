/*
 * Turns the message properties handed to CreateMessage into an audio play message, picking each
 * setting by its usage key. The message carries the audio type fixed at construction.
 */
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Messages;
using System.Linq;

namespace ZALVITIX.Core.IO {
    public class AudioPlayMessageJsonDeserializer : BaseMessageJsonDeserializer {

        private readonly MessageAudioType _audioType;

        public AudioPlayMessageJsonDeserializer(MessageAudioType audioType, IJsonDeserializer<ITrigger> triggerDeserializer, IJsonDeserializer<IMessageProperty> messagePropertyDeserializerGroup) : base(triggerDeserializer, messagePropertyDeserializerGroup) {
            _audioType = audioType;
        }

        protected override IMessage CreateMessage(string id, IMessageProperty[] messageProperties, ITrigger trigger = null) {   
            // FirstOrDefault takes the first property with a matching usage. The as cast turns a
            // match of another property type into null, which then counts as absent.
            var audioProperty = messageProperties.FirstOrDefault(mp => mp.Usage.Equals(Keys.MessageProperty.Audio)) as AssetReferenceMessageProperty;
            var pitchProperty = messageProperties.FirstOrDefault(mp => mp.Usage.Equals(Keys.MessageProperty.Pitch)) as FloatMessageProperty;
            var volumeProperty = messageProperties.FirstOrDefault(mp => mp.Usage.Equals(Keys.MessageProperty.Volume)) as FloatMessageProperty;
            var fadeDurationProperty = messageProperties.FirstOrDefault(mp => mp.Usage.Equals(Keys.MessageProperty.FadeDuration)) as IntMessageProperty;

            // Absent settings default to pitch 1, volume 1 and fade duration 0. For example,
            // properties holding only audio and volume 0.5 give pitch 1, volume 0.5 and fade 0.
            var pitch = pitchProperty?.Value ?? 1f;
            var volume = volumeProperty?.Value ?? 1f;
            var fadeDuration = fadeDurationProperty?.Value ?? 0;

            return new AudioPlayMessage(id, audioProperty.GetAssetID, pitch, volume, fadeDuration, _audioType, trigger);
        }
    }
}
