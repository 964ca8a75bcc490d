/*
 * Extends the base episode deserializer factory with the graphic novel's own JSON types. Each
 * AddCustom override registers deserializers under type keys in the group it is given. Each one is
 * built from the base factory's shared trigger, message and option deserializers and from lookups
 * on the dependencies provider. The premium option manager passed to the constructor decides which
 * text choice deserializer is used. CreateEpisodeDeserializer assembles a PELRIMEX episode
 * deserializer, feeding it the base factory's component, marker, feedback and condition
 * deserializers.
 */
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Schema;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.PELRIMEX;
using PELRIMEX.Adapter;
using System;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.IO
{
    /// <summary>
    /// Creates episode deserializers that know the graphic novel components, triggers,
    /// messages and options
    /// </summary>
    public class GraphicNovelEpisodeDeserializerFactory : BaseEpisodeDeserializerFactory
    {
        /// <summary>
        /// Optional; when null the factory uses the checker-based text choice deserializer instead
        /// of the PELRIMEX variant.
        /// </summary>
        private IPremiumOptionManager _premiumOptionManager;

        /// <summary>
        /// All arguments but the last go straight to the base factory; premiumOptionManager
        /// defaults to null, which selects the non-PELRIMEX text choice path.
        /// </summary>
        public GraphicNovelEpisodeDeserializerFactory(
            IDeserializerDependenciesProvider dependenciesResolver,
            ZALVITIX.Core.GamebookCallbacks callbacks,
            AssetManager assetManager,
            System.Func<string, PremiumTier> getPremiumTier,
            ZALVITIX.Core.Data.IPremiumOptionChecker premiumOptionChecker,
            IPremiumOptionManager premiumOptionManager = null)
            : base(
                dependenciesResolver,
                callbacks,
                assetManager,
                getPremiumTier,
                premiumOptionChecker)
        {
            _premiumOptionManager = premiumOptionManager;
        }

        protected override void AddCustomComponentDeserializers(
            IJsonDeserializerGroup<IModuleComponent> deserializerGroup)
        {
            // Exactly one of the two text choice deserializers is registered under the same key:
            // the plain one gets the base premium option checker, the PELRIMEX one gets the
            // manager instead.
            if (_premiumOptionManager == null)
            {
                deserializerGroup.SetDeserializer(
                    "graphic-novel-text-choice",
                    new TextChoiceComponentJsonDeserializer(
                        GetOptionDeserializer(),
                        _premiumOptionChecker));
            }
            else
            {
                deserializerGroup.SetDeserializer(
                    "graphic-novel-text-choice",
                    new PELRIMEXTextChoiceComponentJsonDeserializer(
                        GetOptionDeserializer(),
                        _premiumOptionManager));
            }
            
            // Image and customization choices always get the premium option checker, whichever
            // text choice path was taken.
            deserializerGroup.SetDeserializer(
                "graphic-novel-image-choice",
                new ImageChoiceComponentJsonDeserializer(
                    GetOptionDeserializer(),
                    _dependenciesProvider.GetLocalizedTextSource,
                    _premiumOptionChecker));

            // The main graphic-novel component needs only the trigger and message deserializers.
            deserializerGroup.SetDeserializer(
                "graphic-novel",
                new GraphicNovelComponentJsonDeserializer(
                    GetTriggerDeserializer(),
                    GetMessageDeserializer()));

            // Within this method only the input component takes the marker lookup, alongside
            // localized text.
            deserializerGroup.SetDeserializer(
                "input",
                new InputComponentJsonDeserializer(
                    GetTriggerDeserializer(),
                    _dependenciesProvider.GetMarker,
                    _dependenciesProvider.GetLocalizedTextSource));

            deserializerGroup.SetDeserializer(
                "customization-choice",
                new CustomizationChoiceComponentJsonDeserializer(
                    GetOptionDeserializer(),
                    _assetManager,
                    _dependenciesProvider.GetLocalizedTextSource,
                    _premiumOptionChecker));

            // Messenger components also get a lookup from instance ID to asset ID, in addition to
            // triggers and messages.
            deserializerGroup.SetDeserializer(
                "messenger",
                new InstantMessageComponentJsonDeserializer(
                    GetTriggerDeserializer(),
                    GetMessageDeserializer(),
                    _dependenciesProvider.GetAssetIdForInstanceId));

            // The phone call keys pair two identifiers with a slash, and each pair gets its own
            // deserializer. The same right-hand name, for example phone-call-choice, therefore
            // maps to start, hang-up or choice handling depending on the left-hand name.
            deserializerGroup.SetDeserializer(
                "phone-call-incoming/phone-call-choice",
                new PhoneCallStartComponentJsonDeserializer(GetOptionDeserializer()));

            deserializerGroup.SetDeserializer(
                "phone-call-dialogue/phone-call-dialogue",
                new PhoneCallDialogueComponentJsonDeserializer(
                    GetTriggerDeserializer(),
                    GetMessageDeserializer()));

            deserializerGroup.SetDeserializer(
                "phone-call-dialogue/phone-call-choice",
                new PhoneCallHangUpComponentJsonDeserializer(GetOptionDeserializer()));

            deserializerGroup.SetDeserializer(
                "phone-call-choice/phone-call-choice",
                new PhoneCallChoiceComponentJsonDeserializer(GetOptionDeserializer()));

            // This pair is registered explicitly, with a null deserializer, instead of being left
            // out of the group.
            deserializerGroup.SetDeserializer(
                "phone-call-choice/phone-call-dialogue",
                new NullModuleComponentJsonDeserializer());

            // All three caller keys share one deserializer type, but the loop creates a separate
            // instance for each key.
            var phoneCallCallerIDs = new string[]
            {
                "phone-call-incoming/phone-call-caller",
                "phone-call-dialogue/phone-call-caller",
                "phone-call-choice/phone-call-caller",
            };

            foreach (string classifiedID in phoneCallCallerIDs)
            {
                deserializerGroup.SetDeserializer(
                    classifiedID,
                    new PhoneCallContactInfoComponentJsonDeserializer());
            }
        }

        protected override void AddCustomTriggerDeserializers(
            IJsonDeserializerGroup<ITrigger> deserializerGroup)
        {
            // The "hang-up" key is also registered below as an option type. This one is a trigger,
            // built with the flag set to true plus the condition and feedback lookups.
            deserializerGroup.SetDeserializer(
                "hang-up",
                new TriggerJsonDeserializer(
                    true,
                    _dependenciesProvider.GetCondition,
                    _dependenciesProvider.GetFeedback));
        }

        protected override void AddCustomMessageDeserializers(
            IJsonDeserializerGroup<IMessage> deserializerGroup)
        {
            // These are fetched once and passed to every message deserializer in this method,
            // while the other methods call the getters again for each registration.
            var triggerDeserializer = GetTriggerDeserializer();
            var messagePropertyDeserializer = GetMessagePropertyDeserializer();

            deserializerGroup.SetDeserializer(
                "location",
                new LocationTransitionMessageJsonDeserializer(
                    triggerDeserializer,
                    messagePropertyDeserializer));

            // Narrative, dialogue and notification messenger messages, phone call dialogue and
            // fullscreen images receive the marker lookup; location and messenger image messages
            // do not.
            deserializerGroup.SetDeserializer(
                "messenger-narrative",
                new MessengerNarrativeMessageJsonDeserializer(
                    triggerDeserializer,
                    messagePropertyDeserializer,
                    _dependenciesProvider.GetMarker));

            deserializerGroup.SetDeserializer(
                "messenger-dialogue",
                new MessengerDialogueMessageJsonDeserializer(
                    triggerDeserializer,
                    messagePropertyDeserializer,
                    _dependenciesProvider.GetMarker));

            deserializerGroup.SetDeserializer(
                "messenger-notification",
                new MessengerNotificationMessageJsonDeserializer(
                    triggerDeserializer,
                    messagePropertyDeserializer,
                    _dependenciesProvider.GetMarker));

            deserializerGroup.SetDeserializer(
                "messenger-image",
                new MessengerImageMessageJsonDeserializer(
                    triggerDeserializer,
                    messagePropertyDeserializer));

            // The audio keys reuse two deserializer types, told apart only by MessageAudioType.
            // Sfx and music-play map to AudioPlayMessageJsonDeserializer and music-stop maps to
            // AudioStopMessageJsonDeserializer, with the same three keys repeated under the
            // messenger and phone-call prefixes.
            deserializerGroup.SetDeserializer(
                "messenger-sfx",
                new AudioPlayMessageJsonDeserializer(
                    MessageAudioType.SFX,
                    triggerDeserializer,
                    messagePropertyDeserializer));

            deserializerGroup.SetDeserializer(
                "messenger-music-play",
                new AudioPlayMessageJsonDeserializer(
                    MessageAudioType.Music,
                    triggerDeserializer,
                    messagePropertyDeserializer));

            deserializerGroup.SetDeserializer(
                "messenger-music-stop",
                new AudioStopMessageJsonDeserializer(
                    MessageAudioType.Music,
                    triggerDeserializer,
                    messagePropertyDeserializer));

            deserializerGroup.SetDeserializer(
                "phone-call-dialogue",
                new PhoneCallDialogueMessageJsonDeserializer(
                    triggerDeserializer,
                    messagePropertyDeserializer,
                    _dependenciesProvider.GetMarker));

            deserializerGroup.SetDeserializer(
                "phone-call-sfx",
                new AudioPlayMessageJsonDeserializer(
                    MessageAudioType.SFX,
                    triggerDeserializer,
                    messagePropertyDeserializer));

            deserializerGroup.SetDeserializer(
                "phone-call-music-play",
                new AudioPlayMessageJsonDeserializer(
                    MessageAudioType.Music,
                    triggerDeserializer,
                    messagePropertyDeserializer));

            deserializerGroup.SetDeserializer(
                "phone-call-music-stop",
                new AudioStopMessageJsonDeserializer(
                    MessageAudioType.Music,
                    triggerDeserializer,
                    messagePropertyDeserializer));

            deserializerGroup.SetDeserializer(
                "fullscreen-image",
                new FullImageMessageJsonDeserializer(
                    triggerDeserializer,
                    messagePropertyDeserializer,
                    _dependenciesProvider.GetMarker));
        }

        protected override void AddCustomOptionDeserializers(
            IJsonDeserializerGroup<IOption> deserializerGroup)
        {
            // Every option type here gets the premium tier lookup; only customization also needs
            // localized text.
            deserializerGroup.SetDeserializer(
                "customization",
                new CustomizationOptionJsonDeserializer(
                    GetTriggerDeserializer(),
                    _getPremiumTier,
                    _dependenciesProvider.GetLocalizedTextSource));

            // Pick-up and hang-up options share the same constructor shape of triggers plus
            // premium tier.
            deserializerGroup.SetDeserializer(
                "pick-up",
                new PickUpOptionJsonDeserializer(
                    GetTriggerDeserializer(),
                    _getPremiumTier));

            deserializerGroup.SetDeserializer(
                "hang-up",
                new HangUpOptionJsonDeserializer(
                    GetTriggerDeserializer(),
                    _getPremiumTier));
        }

        /// <summary>
        /// Builds a fresh PELRIMEX episode deserializer on each call, wiring the shared component,
        /// marker, feedback and condition deserializers from the base factory.
        /// </summary>
        public override IEpisodeJsonDeserializer CreateEpisodeDeserializer(JsonSchema jsonSchema)
        {
            // The module deserializer receives the component lookup as a delegate rather than a
            // resolved component.
            PELRIMEXModuleJsonDeserializer pelrimexDeserializer =
                new PELRIMEXModuleJsonDeserializer(_dependenciesProvider.GetComponent);
            var componentDeserializer = GetComponentDeserializer();
            var markerDeserializer = GetMarkerDeserializer();
            var feedbackDeserializer = GetFeedbackDeserializer();
            var conditionDeserializer = GetConditionDeserializer();

            // The schema passed in is handed through unchanged, together with the asset manager.
            return new PELRIMEXEpisodeJsonDeserializer(
                jsonSchema,
                _assetManager,
                pelrimexDeserializer,
                componentDeserializer,
                markerDeserializer,
                feedbackDeserializer,
                conditionDeserializer);
        }
    }
}
