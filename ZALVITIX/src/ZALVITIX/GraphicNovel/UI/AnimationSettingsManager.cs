/*
 * Holds process-wide animation timings and character playable data that UI code reads through
 * static getters. Init copies them from a default settings asset, or from a customized asset when
 * one is given. Init must run before the getters return meaningful values; until then they hold
 * zeros or null. ThemeManager calls Init each time it initializes, so a later call overwrites the
 * values of an earlier one.
 */
using UnityEngine;

using ZALVITIX.GraphicNovel.Assets;


namespace ZALVITIX.GraphicNovel.UI
{
    [ExecuteInEditMode]
    public static class AnimationSettingsManager
    {
        static CharacterPlayableData _characterPlayableData;
        public static CharacterPlayableData CharacterPlayableData
        {
            get { return _characterPlayableData; }
        }

        static float _textAnimationSpeed;
        /// <summary>
        /// playTimeSeconds/glyphCount (references TMP text animation speed multiplier)
        /// </summary>
        public static float TextAnimationSpeed
        {
            get { return _textAnimationSpeed; }
        }

        static float _textMessageLayoutDurationMs;
        /// <summary>
        /// text message gets placed over two frames, this sets the delay so layout has been updated once
        /// </summary>
        public static float TextMessageLayoutDurationMs
        {
            get { return _textMessageLayoutDurationMs; }
        }

        static float _textMessageLayoutDelay;
        /// <summary>
        /// delay between frame one and two for > layout has been update once
        /// </summary>
        public static float TextMessageLayoutDelay
        {
            get { return _textMessageLayoutDelay; }
        }

        static float _confirmationButtonFadeDuration;
        public static float ConfirmationButtonFadeDuration
        {
            get { return _confirmationButtonFadeDuration; }
        }

        static float _confirmationButtonFadeDelay;
        public static float ConfirmationButtonFadeDelay
        {
            get { return _confirmationButtonFadeDelay; }
        }

        public static bool IsInitialized = false;

        /// <summary>
        /// Either argument may be null on its own, but the default asset is read whenever the
        /// customized one is null or has no playable data.
        /// </summary>
        public static void Init(AnimationSettingsData defaultAnimationSettingsData, AnimationSettingsData customizedAnimationSettingsData)
        {
            IsInitialized = true;

            // With no customized asset, every value comes from the defaults.
            if (customizedAnimationSettingsData == null)
            {
                _characterPlayableData = defaultAnimationSettingsData.CharacterPlayableData;
                _textAnimationSpeed = defaultAnimationSettingsData.TextAnimationSpeed;
                _textMessageLayoutDurationMs = defaultAnimationSettingsData.TextMessageLayoutDurationMs;
                _textMessageLayoutDelay = defaultAnimationSettingsData.TextMessageLayoutDelay;
                _confirmationButtonFadeDuration = defaultAnimationSettingsData.ConfirmButtonFadeDuration;
                _confirmationButtonFadeDelay = defaultAnimationSettingsData.ConfirmButtonFadeDelay;
            }
            else
            {
                // Only CharacterPlayableData falls back to the default per field. For example, a
                // customized asset with null CharacterPlayableData and TextAnimationSpeed 0.05
                // yields the default's playable data but a speed of 0.05.
                if (customizedAnimationSettingsData.CharacterPlayableData != null)
                {
                    _characterPlayableData = customizedAnimationSettingsData.CharacterPlayableData;
                }
                else
                {
                    _characterPlayableData = defaultAnimationSettingsData.CharacterPlayableData;
                }

                // These floats are taken from the customized asset as they are, even when zero,
                // with no fallback to the defaults.
                _textAnimationSpeed = customizedAnimationSettingsData.TextAnimationSpeed;
                _textMessageLayoutDurationMs = customizedAnimationSettingsData.TextMessageLayoutDurationMs;
                _textMessageLayoutDelay = customizedAnimationSettingsData.TextMessageLayoutDelay;
                _confirmationButtonFadeDuration = customizedAnimationSettingsData.ConfirmButtonFadeDuration;
                _confirmationButtonFadeDelay = customizedAnimationSettingsData.ConfirmButtonFadeDelay;
            }
        }
    }
}
