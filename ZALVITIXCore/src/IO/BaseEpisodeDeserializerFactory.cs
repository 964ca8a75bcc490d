using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Json.Schema;
using ZALVITIX.Core.Localization;
using ZALVITIX.Core.Messages;
using ZALVITIX.Core.Options;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Json.Linq;

using System;

namespace ZALVITIX.Core.IO
{
    /// <summary>
    /// A base Episode deserializer factory class that contains properties and methods to create
    /// and retrieve all sorts of Episode-related JSON deserializer
    /// </summary>
    public abstract class BaseEpisodeDeserializerFactory : IEpisodeDeserializerFactory
    {
        /// <summary>
        /// A cache for the Component JSON deserializer.
        /// </summary>
        private IJsonDeserializer<IModuleComponent> _componentDeserializer;
        /// <summary>
        /// A cache for the Trigger JSON deserializer.
        /// </summary>
        private IJsonDeserializer<ITrigger> _triggerDeserializer;
        /// <summary>
        /// A cache for the Marker JSON deserializer.
        /// </summary>
        private IJsonDeserializer<IMarker> _markerDeserializer;
        /// <summary>
        /// A cache for the Feedback JSON deserializer.
        /// </summary>
        private IJsonDeserializer<IFeedback> _feedbackDeserializer;
        /// <summary>
        /// A cache for the Condition JSON deserializer.
        /// </summary>
        private IJsonDeserializer<ICondition> _conditionDeserializer;
        /// <summary>
        /// A cache for the Message JSON deserializer.
        /// </summary>
        private IJsonDeserializer<IMessage> _messageDeserializer;
        /// <summary>
        /// A cache for the Message Property JSON deserializer.
        /// </summary>
        private IJsonDeserializer<IMessageProperty> _messagePropertyDeserializer;
        /// <summary>
        /// A cache for the Option JSON deserializer.
        /// </summary>
        private IJsonDeserializer<IOption> _optionDeserializer;

        /// <summary>
        /// The deserializer dependencies provider.
        /// <para>This provides all the necessary dependencies to create deserializers.</para>
        /// </summary>
        protected readonly IDeserializerDependenciesProvider _dependenciesProvider;
        /// <summary>
        /// The gamebook callback actions container.
        /// <para>This provides the custom actions set by developers.</para>
        /// </summary>
        protected readonly GamebookCallbacks _callbacks;
        /// <summary>
        /// The asset manager.
        /// <para>This provides central access to asset-related APIs.</para>
        /// </summary>
        protected readonly AssetManager _assetManager;
        /// <summary>
        /// The data lookup function (by content ID) for retrieving the premium tier data of a specific option.
        /// </summary>
        protected readonly Func<string, PremiumTier> _getPremiumTier;
        /// <summary>
        /// The premium option checker.
        /// <para>This provides mechanism to check for the availability of a specific premium option.</para>
        /// </summary>
        protected readonly IPremiumOptionChecker _premiumOptionChecker;

        /// <summary>
        /// Construct an instance of the BaseEpisodeDeserializerFactory.
        /// </summary>
        /// <param name="dependenciesProvider">The deserializer dependencies provider.</param>
        /// <param name="callbacks">The gamebook callback actions container.</param>
        /// <param name="assetManager">The asset manager.</param>
        /// <param name="getPremiumTier">
        /// The data lookup function (by content ID) for retrieving the premium tier of a specific option.
        /// </param>
        /// <param name="premiumOptionChecker">The premium option checker.</param>
        protected BaseEpisodeDeserializerFactory(
            IDeserializerDependenciesProvider dependenciesProvider,
            GamebookCallbacks callbacks,
            AssetManager assetManager,
            Func<string, PremiumTier> getPremiumTier,
            IPremiumOptionChecker premiumOptionChecker)
        {
            _dependenciesProvider = dependenciesProvider;
            _callbacks = callbacks;
            _assetManager = assetManager;
            _getPremiumTier = getPremiumTier;
            _premiumOptionChecker = premiumOptionChecker;
        }


        /// <summary>
        /// Create a deserializer for deserializing JSON data into a Episode.
        /// </summary>
        /// <param name="jsonSchema">
        /// The Episode JSON schema for post-deserialization cross-checking.
        /// </param>
        /// <returns>A new Episode JSON deserializer.</returns>
        public virtual IEpisodeJsonDeserializer CreateEpisodeDeserializer(JsonSchema jsonSchema)
        {
            // A new module deserializer is made on every call; the component, marker, feedback and
            // condition deserializers come from the per-factory caches, so every episode
            // deserializer made by this factory shares them.
            ModuleJsonDeserializer moduleDeserializer = new ModuleJsonDeserializer(_dependenciesProvider.GetComponent);
            IJsonDeserializer<IModuleComponent> componentDeserializer = GetComponentDeserializer();
            IJsonDeserializer<IMarker> markerDeserializer = GetMarkerDeserializer();
            IJsonDeserializer<IFeedback> feedbackDeserializer = GetFeedbackDeserializer();
            IJsonDeserializer<ICondition> conditionDeserializer = GetConditionDeserializer();

            // The schema is passed through so the episode deserializer can check the result after
            // reading it.
            return new EpisodeJsonDeserializer(
                jsonSchema, _assetManager,
                moduleDeserializer, componentDeserializer, markerDeserializer, feedbackDeserializer, conditionDeserializer);
        }

        /// <summary>
        /// Get the deserializer for deserializing JSON data into Component instance(s).
        /// <para>
        /// The deserializer is capable to deserialize all built-in component types, and
        /// additional variant types deserializer(s) if you inject it/them via
        /// the <c>AddCustomComponentDeserializers()</c> method's argument.
        /// </para>
        /// </summary>
        /// <returns>The Component instance JSON deserializer.</returns>
        public virtual IJsonDeserializer<IModuleComponent> GetComponentDeserializer()
        {
            if (_componentDeserializer != null)
                return _componentDeserializer;


            // Unknown component types go to the null-component fallback instead of having no
            // handler.
            JsonDeserializerGroup<IModuleComponent> componentDeserializerGroup = 
                new JsonDeserializerGroup<IModuleComponent>(new NullModuleComponentJsonDeserializer());

            // Built-in component DESERIALIZERS below:
            componentDeserializerGroup.SetDeserializer("staging",
                new StagingComponentJsonDeserializer());
            // Both time and branching components share the one cached trigger deserializer, which
            // GetTriggerDeserializer builds and caches on its first call.
            componentDeserializerGroup.SetDeserializer("time",
                new TimeComponentJsonDeserializer(GetTriggerDeserializer()));
            componentDeserializerGroup.SetDeserializer("branching",
                new BranchingComponentJsonDeserializer(GetTriggerDeserializer()));


            // Custom component DESERIALIZERS below:
            AddCustomComponentDeserializers(componentDeserializerGroup);

            // Caching after the custom hook means an override of AddCustomComponentDeserializers
            // takes effect only on the first call.
            _componentDeserializer = componentDeserializerGroup;
            return _componentDeserializer;
        }
        /// <summary>
        /// Get the deserializer for deserializing JSON data into Trigger instance(s).
        /// <para>
        /// The deserializer is capable to deserialize all built-in trigger types, and
        /// additional variant types deserializer(s) if you inject it/them via
        /// the <c>AddCustomTriggerDeserializers()</c> method's argument.
        /// </para>
        /// </summary>
        /// <returns>The Trigger instance JSON deserializer.</returns>
        public virtual IJsonDeserializer<ITrigger> GetTriggerDeserializer()
        {
            if (_triggerDeserializer != null)
                return _triggerDeserializer;


            // Built with no fallback argument, unlike the other episode groups, so a trigger type
            // outside the registered keys has no handler in this group.
            JsonDeserializerGroup<ITrigger> triggerDeserializerGroup = new JsonDeserializerGroup<ITrigger>();

            // Built-in Trigger DESERIALIZERS below:
            var toEndTriggerJsonDeserializer = new TriggerJsonDeserializer(
                true, _dependenciesProvider.GetCondition, _dependenciesProvider.GetFeedback);
            // The two trigger deserializers differ only in the first flag; the one built with true
            // is registered under "module-end", the one with false under "message".
            var toMessageTriggerJsonDeserializer = new TriggerJsonDeserializer(
                false, _dependenciesProvider.GetCondition, _dependenciesProvider.GetFeedback);
            triggerDeserializerGroup.SetDeserializer("module-end", toEndTriggerJsonDeserializer);
            triggerDeserializerGroup.SetDeserializer("message", toMessageTriggerJsonDeserializer);


            // Custom Trigger DESERIALIZERS below:
            AddCustomTriggerDeserializers(triggerDeserializerGroup);

            // Other deserializers are handed this instance by reference, so every cached group
            // that holds a trigger deserializer shares this one object.
            _triggerDeserializer = triggerDeserializerGroup;
            return _triggerDeserializer;
        }
        /// <summary>
        /// Get the deserializer for deserializing JSON data into Marker instance(s).
        /// <para>
        /// The deserializer is capable to deserialize all built-in marker types, and
        /// additional variant types deserializer(s) if you inject it/them via
        /// the <c>AddCustomMarkerDeserializers()</c> method's argument.
        /// </para>
        /// </summary>
        /// <returns>The Marker instance JSON deserializer.</returns>
        public virtual IJsonDeserializer<IMarker> GetMarkerDeserializer()
        {
            if (_markerDeserializer != null)
                return _markerDeserializer;


            // Unknown marker types go to the null-marker fallback.
            JsonDeserializerGroup<IMarker> markerDeserializerGroup = 
                new JsonDeserializerGroup<IMarker>(new NullMarkerJsonDeserializer());

            // Built-in Marker DESERIALIZERS below:
            markerDeserializerGroup.SetDeserializer("key", new KeyMarkerJsonDeserializer());
            // This is registered under the key "attribute", not a "-marker" style key, and its
            // class name does not follow the Marker naming of the others.
            markerDeserializerGroup.SetDeserializer("attribute", new AttributeJsonDeserializer());
            markerDeserializerGroup.SetDeserializer("achievement", new AchievementMarkerJsonDeserializer());
            markerDeserializerGroup.SetDeserializer("text", new TextMarkerJsonDeserializer());
            markerDeserializerGroup.SetDeserializer("asset", new AssetIdMarkerJsonDeserializer());


            // Custom Marker DESERIALIZERS below:
            AddCustomMarkerDeserializers(markerDeserializerGroup);

            _markerDeserializer = markerDeserializerGroup;
            return _markerDeserializer;
        }
        /// <summary>
        /// Get the deserializer for deserializing JSON data into Feedback instance(s).
        /// <para>
        /// The deserializer is capable to deserialize all built-in feedback types, and
        /// additional variant types deserializer(s) if you inject it/them via
        /// the <c>AddCustomFeedbackDeserializers()</c> method's argument.
        /// </para>
        /// </summary>
        /// <returns>The Feedback instance JSON deserializer.</returns>
        public virtual IJsonDeserializer<IFeedback> GetFeedbackDeserializer()
        {
            if (_feedbackDeserializer != null)
                return _feedbackDeserializer;


            // Unknown feedback types go to the null-feedback fallback. Each marker kind has a
            // "-value" and a "-marker" variant; from the names, one compares against a literal
            // value and the other against another marker.
            JsonDeserializerGroup<IFeedback> feedbackDeserializerGroup = 
                new JsonDeserializerGroup<IFeedback>(new NullFeedbackJsonDeserializer());

            // Built-in Feedback DESERIALIZERS below:
            KeyMarkerValueFeedbackJsonDeserializer keyMarkerValueFeedbackJsonDeserializer =
                new KeyMarkerValueFeedbackJsonDeserializer(
                    _dependenciesProvider.GetMarker, _callbacks);
            feedbackDeserializerGroup.SetDeserializer("key-value",
                keyMarkerValueFeedbackJsonDeserializer);


            KeyMarkerMarkerFeedbackJsonDeserializer keyMarkerMarkerFeedbackJsonDeserializer =
                new KeyMarkerMarkerFeedbackJsonDeserializer(
                    _dependenciesProvider.GetMarker, _callbacks);
            feedbackDeserializerGroup.SetDeserializer("key-marker",
                keyMarkerMarkerFeedbackJsonDeserializer);


            AttributeValueFeedbackJsonDeserializer attributeValueFeedbackJsonDeserializer =
                new AttributeValueFeedbackJsonDeserializer(
                    _dependenciesProvider.GetMarker, _callbacks);
            feedbackDeserializerGroup.SetDeserializer("attribute-value", attributeValueFeedbackJsonDeserializer);


            AttributeMarkerFeedbackJsonDeserializer attributeMarkerFeedbackJsonDeserializer =
                new AttributeMarkerFeedbackJsonDeserializer(
                    _dependenciesProvider.GetMarker, _callbacks);
            feedbackDeserializerGroup.SetDeserializer("attribute-marker", attributeMarkerFeedbackJsonDeserializer);


            // The two achievement variants are the only feedback deserializers that also take the
            // current-node lookup.
            AchievementMarkerValueFeedbackJsonDeserializer achievementMarkerValueFeedbackJsonDeserializer =
                new AchievementMarkerValueFeedbackJsonDeserializer(
                    _dependenciesProvider.GetMarker, _callbacks, _dependenciesProvider.GetCurrentNodeID);
            feedbackDeserializerGroup.SetDeserializer("achievement-value",
                achievementMarkerValueFeedbackJsonDeserializer);


            AchievementMarkerMarkerFeedbackJsonDeserializer achievementMarkerMarkerFeedbackJsonDeserializer =
                new AchievementMarkerMarkerFeedbackJsonDeserializer(
                    _dependenciesProvider.GetMarker, _callbacks, _dependenciesProvider.GetCurrentNodeID);
            feedbackDeserializerGroup.SetDeserializer("achievement-marker",
                achievementMarkerMarkerFeedbackJsonDeserializer);


            AssetIdMarkerValueFeedbackJsonDeserializer assetIdMarkerValueFeedbackJsonDeserializer =
                new AssetIdMarkerValueFeedbackJsonDeserializer(
                    _dependenciesProvider.GetMarker, _callbacks);
            feedbackDeserializerGroup.SetDeserializer("asset-value",
                assetIdMarkerValueFeedbackJsonDeserializer);


            AssetIdMarkerMarkerFeedbackJsonDeserializer assetIdMarkerMarkerFeedbackJsonDeserializer =
                new AssetIdMarkerMarkerFeedbackJsonDeserializer(
                    _dependenciesProvider.GetMarker, _callbacks);
            feedbackDeserializerGroup.SetDeserializer("asset-marker",
                assetIdMarkerMarkerFeedbackJsonDeserializer);


            // Feedback groups resolve their children through the dependencies provider's
            // GetFeedback, not through this group directly, so nested feedback is looked up when
            // it is read.
            FeedbackGroupJsonDeserializer feedbackGroupJsonDeserializer =
                new FeedbackGroupJsonDeserializer(
                    _dependenciesProvider.GetFeedback);
            feedbackDeserializerGroup.SetDeserializer("feedback-group", feedbackGroupJsonDeserializer);


            // Custom Feedback DESERIALIZERS below:
            AddCustomFeedbackDeserializers(feedbackDeserializerGroup);

            // Once cached, AddCustomFeedbackDeserializers is not called again for this factory.
            _feedbackDeserializer = feedbackDeserializerGroup;
            return _feedbackDeserializer;
        }
        /// <summary>
        /// Get the deserializer for deserializing JSON data into Condition instance(s).
        /// <para>
        /// The deserializer is capable to deserialize all built-in condition types, and
        /// additional variant types deserializer(s) if you inject it/them via
        /// the <c>AddCustomConditionDeserializers()</c> method's argument.
        /// </para>
        /// </summary>
        /// <returns>The Condition instance JSON deserializer.</returns>
        public virtual IJsonDeserializer<ICondition> GetConditionDeserializer()
        {
            if (_conditionDeserializer != null)
                return _conditionDeserializer;


            // Unknown condition types go to the null-condition fallback. The keys match the
            // feedback keys one for one, and condition deserializers take only the marker lookup,
            // with no callbacks.
            JsonDeserializerGroup<ICondition> conditionDeserializerGroup = 
                new JsonDeserializerGroup<ICondition>(new NullConditionJsonDeserializer());

            // Built-in Condition DESERIALIZERS below:
            KeyMarkerValueConditionJsonDeserializer keyMarkerValueConditionJsonDeserializer =
                new KeyMarkerValueConditionJsonDeserializer(
                    _dependenciesProvider.GetMarker);
            conditionDeserializerGroup.SetDeserializer("key-value",
                keyMarkerValueConditionJsonDeserializer);


            KeyMarkerMarkerConditionJsonDeserializer keyMarkerMarkerConditionJsonDeserializer =
                new KeyMarkerMarkerConditionJsonDeserializer(
                    _dependenciesProvider.GetMarker);
            conditionDeserializerGroup.SetDeserializer("key-marker",
                keyMarkerMarkerConditionJsonDeserializer);


            AttributeValueConditionJsonDeserializer attributeValueConditionJsonDeserializer =
                new AttributeValueConditionJsonDeserializer(
                    _dependenciesProvider.GetMarker);
            conditionDeserializerGroup.SetDeserializer("attribute-value",
                attributeValueConditionJsonDeserializer);


            AttributeMarkerConditionJsonDeserializer attributeMarkerConditionJsonDeserializer =
                new AttributeMarkerConditionJsonDeserializer(
                    _dependenciesProvider.GetMarker);
            conditionDeserializerGroup.SetDeserializer("attribute-marker",
                attributeMarkerConditionJsonDeserializer);


            AchievementMarkerValueConditionJsonDeserializer achievementMarkerValueConditionJsonDeserializer =
                new AchievementMarkerValueConditionJsonDeserializer(
                    _dependenciesProvider.GetMarker);
            conditionDeserializerGroup.SetDeserializer("achievement-value",
                achievementMarkerValueConditionJsonDeserializer);


            AchievementMarkerMarkerConditionJsonDeserializer achievementMarkerMarkerConditionJsonDeserializer =
                new AchievementMarkerMarkerConditionJsonDeserializer(
                    _dependenciesProvider.GetMarker);
            conditionDeserializerGroup.SetDeserializer("achievement-marker",
                achievementMarkerMarkerConditionJsonDeserializer);


            AssetIdMarkerValueConditionJsonDeserializer assetIdMarkerValueConditionJsonDeserializer =
                new AssetIdMarkerValueConditionJsonDeserializer(
                    _dependenciesProvider.GetMarker);
            conditionDeserializerGroup.SetDeserializer("asset-value",
                assetIdMarkerValueConditionJsonDeserializer);


            AssetIdMarkerMarkerConditionJsonDeserializer assetIdMarkerMarkerConditionJsonDeserializer =
                new AssetIdMarkerMarkerConditionJsonDeserializer(
                    _dependenciesProvider.GetMarker);
            conditionDeserializerGroup.SetDeserializer("asset-marker",
                assetIdMarkerMarkerConditionJsonDeserializer);


            // Condition groups resolve nested conditions through GetCondition on the provider.
            ConditionGroupJsonDeserializer conditionGroupJsonDeserializer =
                new ConditionGroupJsonDeserializer(
                    _dependenciesProvider.GetCondition);
            conditionDeserializerGroup.SetDeserializer("condition-group",
                conditionGroupJsonDeserializer);


            // Custom Condition DESERIALIZERS below:
            AddCustomConditionDeserializers(conditionDeserializerGroup);

            _conditionDeserializer = conditionDeserializerGroup;
            return _conditionDeserializer;
        }
        /// <summary>
        /// Get the deserializer for deserializing JSON data into Message instance(s).
        /// <para>
        /// The deserializer is capable to deserialize all built-in message types, and
        /// additional variant types deserializer(s) if you inject it/them via
        /// the <c>AddCustomMessageDeserializers()</c> method's argument.
        /// </para>
        /// </summary>
        /// <returns>The Message instance JSON deserializer.</returns>
        public virtual IJsonDeserializer<IMessage> GetMessageDeserializer()
        {
            if (_messageDeserializer != null)
                return _messageDeserializer;


            // Unknown message types go to the null-message fallback.
            JsonDeserializerGroup<IMessage> messageDeserializerGroup = 
                new JsonDeserializerGroup<IMessage>(new NullMessageJsonDeserializer());

            // GetTriggerDeserializer returns the shared cached trigger group, so message triggers
            // and component triggers go through the same instance.
            IJsonDeserializer<ITrigger> triggerDeserializer = GetTriggerDeserializer();
            Func<string, IMarker> getMarker = _dependenciesProvider.GetMarker;
            // The localized-text and asset-id lookups captured here are not passed to any message
            // deserializer below; only the property deserializer uses them.
            Func<ILocalizedTextSource> getLocalizedTextSource = _dependenciesProvider.GetLocalizedTextSource;
            Func<string, string> getAssetID = _dependenciesProvider.GetAssetIdForInstanceId;
            IJsonDeserializer<IMessageProperty> propertyDeserializer = GetMessagePropertyDeserializer();


            // Built-in Message DESERIALIZERS below:
            messageDeserializerGroup.SetDeserializer("narrative",
                new NarrativeMessageJsonDeserializer(
                    triggerDeserializer, propertyDeserializer, getMarker));

            messageDeserializerGroup.SetDeserializer("dialogue",
                new DialogueMessageJsonDeserializer(
                    triggerDeserializer, propertyDeserializer, getMarker));

            messageDeserializerGroup.SetDeserializer("info",
                new InfoMessageJsonDeserializer(
                    triggerDeserializer, propertyDeserializer, getMarker));

            messageDeserializerGroup.SetDeserializer("notification",
                new NotificationMessageJsonDeserializer(
                    triggerDeserializer, propertyDeserializer, getMarker));

            messageDeserializerGroup.SetDeserializer("tutorial",
                new TutorialMessageJsonDeserializer(
                    triggerDeserializer, propertyDeserializer, getMarker));

            messageDeserializerGroup.SetDeserializer("image",
                new ImageMessageJsonDeserializer(
                    triggerDeserializer, propertyDeserializer, getMarker));

            // The audio play and stop kinds reuse two classes and differ only in the audio type
            // passed in; stop is registered only for ambient and music, not for sfx.
            messageDeserializerGroup.SetDeserializer("sfx",
                new AudioPlayMessageJsonDeserializer(MessageAudioType.SFX, triggerDeserializer, propertyDeserializer));

            messageDeserializerGroup.SetDeserializer("ambient-play",
                new AudioPlayMessageJsonDeserializer(MessageAudioType.Ambient, triggerDeserializer, propertyDeserializer));

            messageDeserializerGroup.SetDeserializer("music-play",
                new AudioPlayMessageJsonDeserializer(MessageAudioType.Music, triggerDeserializer, propertyDeserializer));

            messageDeserializerGroup.SetDeserializer("ambient-stop",
                new AudioStopMessageJsonDeserializer(MessageAudioType.Ambient, triggerDeserializer, propertyDeserializer));

            messageDeserializerGroup.SetDeserializer("music-stop",
                new AudioStopMessageJsonDeserializer(MessageAudioType.Music, triggerDeserializer, propertyDeserializer));
            
            // Pause, like the audio kinds, is given no marker lookup.
            messageDeserializerGroup.SetDeserializer("pause",
                new PauseMessageJsonDeserializer(triggerDeserializer, propertyDeserializer));

            // "dialog" is a second key for the dialogue message and gets its own deserializer
            // instance, configured the same way as "dialogue".
            messageDeserializerGroup.SetDeserializer("dialog", new DialogueMessageJsonDeserializer(
                triggerDeserializer, propertyDeserializer, getMarker));


            // Custom Message DESERIALIZERS below:
            AddCustomMessageDeserializers(messageDeserializerGroup);

            _messageDeserializer = messageDeserializerGroup;
            return _messageDeserializer;
        }
        /// <summary>
        /// Get the deserializer for deserializing JSON data into Message property instance(s).
        /// <para>
        /// The deserializer is capable to deserialize all built-in message property types.
        /// </para>
        /// </summary>
        /// <returns>The Message property instance JSON deserializer.</returns>
        public virtual IJsonDeserializer<IMessageProperty> GetMessagePropertyDeserializer()
        {
            // Unlike the other getters, this group has no custom-deserializer hook, so only the
            // built-in property types below are handled, with anything else going to the null
            // fallback.
            if (_messagePropertyDeserializer == null)
            {
                Func<string, string> getAssetID = _dependenciesProvider.GetAssetIdForInstanceId;
                Func<ILocalizedTextSource> getLocalizedTextSource = _dependenciesProvider.GetLocalizedTextSource;


                JsonDeserializerGroup<IMessageProperty> messagePropertyDeserializerGroup =
                    new JsonDeserializerGroup<IMessageProperty>(new NullMessagePropertyJsonDeserializer());

                
                // Built-in Message Property DESERIALIZERS below:
                messagePropertyDeserializerGroup.SetDeserializer("asset-reference",
                    new AssetReferenceMessagePropertyJsonDeserializer(getAssetID));

                messagePropertyDeserializerGroup.SetDeserializer("bool",
                    new BoolMessagePropertyJsonDeserializer());

                messagePropertyDeserializerGroup.SetDeserializer("float",
                    new FloatMessagePropertyJsonDeserializer());

                messagePropertyDeserializerGroup.SetDeserializer("int",
                    new IntMessagePropertyJsonDeserializer());

                messagePropertyDeserializerGroup.SetDeserializer("localized-text",
                    new LocalizedTextMessagePropertyJsonDeserializer(getLocalizedTextSource));

                messagePropertyDeserializerGroup.SetDeserializer("string",
                    new StringMessagePropertyJsonDeserializer());


                _messagePropertyDeserializer = messagePropertyDeserializerGroup;
            }
            return _messagePropertyDeserializer;
        }
        /// <summary>
        /// Get the deserializer for deserializing JSON data into Option instance(s).
        /// <para>
        /// The deserializer is capable to deserialize all built-in option types, and
        /// additional variant types deserializer(s) if you inject it/them via
        /// the <c>AddCustomOptionDeserializers()</c> method's argument.
        /// </para>
        /// </summary>
        /// <returns>The Option instance JSON deserializer.</returns>
        public virtual IJsonDeserializer<IOption> GetOptionDeserializer()
        {
            if (_optionDeserializer != null)
                return _optionDeserializer;


            // Unknown option types go to the null-option fallback.
            JsonDeserializerGroup<IOption> optionDeserializerGroup =
                new JsonDeserializerGroup<IOption>(new NullOptionJsonDeserializer());

            IJsonDeserializer<ITrigger> triggerDeserializer = GetTriggerDeserializer();
            Func<ILocalizedTextSource> getLocalizedTextSource = _dependenciesProvider.GetLocalizedTextSource;
            Func<string, string> getAssetID = _dependenciesProvider.GetAssetIdForInstanceId;


            // Built-in Option DESERIALIZERS below:
            optionDeserializerGroup.SetDeserializer("trigger",
                new TextOptionJsonDeserializer(
                    triggerDeserializer, _getPremiumTier, getLocalizedTextSource));

            // "trigger" and "text" keys both map to separate TextOptionJsonDeserializer instances
            // with identical arguments, so they read the same way.
            optionDeserializerGroup.SetDeserializer("text",
                new TextOptionJsonDeserializer(
                    triggerDeserializer, _getPremiumTier, getLocalizedTextSource));

            // Only image options take the asset-id lookup, so they can resolve an asset id from an
            // instance id.
            optionDeserializerGroup.SetDeserializer("image",
                new ImageOptionJsonDeserializer(
                    triggerDeserializer, _getPremiumTier, getAssetID, getLocalizedTextSource));

            optionDeserializerGroup.SetDeserializer("timeout",
                new TimeoutOptionJsonDeserializer(
                    triggerDeserializer, _getPremiumTier, getLocalizedTextSource));


            // Custom Option DESERIALIZERS below:
            AddCustomOptionDeserializers(optionDeserializerGroup);

            _optionDeserializer = optionDeserializerGroup;
            return _optionDeserializer;
        }

        /// <summary>
        /// Add additional Component deserializers via this method (if needed).
        /// </summary>
        /// <param name="deserializerGroup">
        /// The Component deserializer group. You can wrap your deserializers with this group.
        /// </param>
        protected virtual void AddCustomComponentDeserializers(
            IJsonDeserializerGroup<IModuleComponent> deserializerGroup)
        { }
        /// <summary>
        /// Add additional Trigger deserializers via this method (if needed).
        /// </summary>
        /// <param name="deserializerGroup">
        /// The Trigger deserializer group. You can wrap your deserializers with this group.
        /// </param>
        protected virtual void AddCustomTriggerDeserializers(
            IJsonDeserializerGroup<ITrigger> deserializerGroup)
        { }
        /// <summary>
        /// Add additional Marker deserializers via this method (if needed).
        /// </summary>
        /// <param name="deserializerGroup">
        /// The Marker deserializer group. You can wrap your deserializers with this group.
        /// </param>
        protected virtual void AddCustomMarkerDeserializers(
            IJsonDeserializerGroup<IMarker> deserializerGroup)
        { }
        /// <summary>
        /// Add additional Feedback deserializers via this method (if needed).
        /// </summary>
        /// <param name="deserializerGroup">
        /// The Feedback deserializer group. You can wrap your deserializers with this group.
        /// </param>
        protected virtual void AddCustomFeedbackDeserializers(
            IJsonDeserializerGroup<IFeedback> deserializerGroup)
        { }
        /// <summary>
        /// Add additional Condition deserializers via this method (if needed).
        /// </summary>
        /// <param name="deserializerGroup">
        /// The Condition deserializer group. You can wrap your deserializers with this group.
        /// </param>
        protected virtual void AddCustomConditionDeserializers(
            IJsonDeserializerGroup<ICondition> deserializerGroup)
        { }
        /// <summary>
        /// Add additional Message deserializers via this method (if needed).
        /// </summary>
        /// <param name="deserializerGroup">
        /// The Message deserializer group. You can wrap your deserializers with this group.
        /// </param>
        protected virtual void AddCustomMessageDeserializers(
            IJsonDeserializerGroup<IMessage> deserializerGroup)
        { }
        /// <summary>
        /// Add additional Option deserializers via this method (if needed).
        /// </summary>
        /// <param name="deserializerGroup">
        /// The Option deserializer group. You can wrap your deserializers with this group.
        /// </param>
        protected virtual void AddCustomOptionDeserializers(
            IJsonDeserializerGroup<IOption> deserializerGroup)
        { }
    }
}
