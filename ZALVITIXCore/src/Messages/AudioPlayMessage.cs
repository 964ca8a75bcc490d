/*
 * Message that asks for an audio asset to play without blocking the message flow. The asset ID
 * comes from a delegate only when InitializeAsync runs. The resolved instance then receives this
 * message's audio type, pitch and volume. The fade duration stays on the message for whatever
 * plays it.
 */
using System;
using ZALVITIX.Core.Assets;
using ZALVITIX.Core.Components;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Messages
{
    public class AudioPlayMessage : BaseMessage
    {
        public override bool IsBlockingMessage => false;
        public float Pitch => _pitch;
        public int FadeDurationMs => _fadeDurationMs;
        public MessageAudioType AudioType => _audioType;
        public IAudioAssetInstance AudioAssetInstance => _audioAssetInstance;

        private float _volume;
        private readonly float _pitch;
        private readonly int _fadeDurationMs;
        private readonly MessageAudioType _audioType;
        private IAudioAssetInstance _audioAssetInstance;
        /// <summary>
        /// Evaluated at initialization and not stored, so the ID reflects state at that moment.
        /// </summary>
        private readonly Func<string> _getAudioAssetID;


        /// <summary>
        /// Setting Volume after initialization changes only this field; the instance keeps the
        /// value copied in SetAudioAssetInstance.
        /// </summary>
        public float Volume
        {
            get { return _volume; }
            set { _volume = value; }
        }

        public override string ToString()
        {
            return $"{GetType().Name}: id = {ID} -- Volume = {Volume} -- Pitch = {Pitch} -- Fade = {FadeDurationMs} -- Type = {AudioType}";
        }

        public AudioPlayMessage(string id, Func<string> getAudioAssetID, float pitch, float volume, int fadeDurationMs,
            MessageAudioType audioType, ITrigger trigger = null) : base(id, trigger)
        {
            _getAudioAssetID = getAudioAssetID;
            _volume = volume;
            _pitch = pitch;
            _fadeDurationMs = fadeDurationMs;
            _audioType = audioType;
        }

        public override IPromise InitializeAsync(IAssetInstanceSource assetInstanceSource)
        {
            return assetInstanceSource.GetInstanceAsync(_getAudioAssetID()).Then(instance => SetAudioAssetInstance(instance));
        }

        private void SetAudioAssetInstance(IAssetInstance assetInstance)
        {
            // When the instance is not audio, AudioAssetInstance stays null and only an error is
            // logged; the promise chain still completes.
            _audioAssetInstance = assetInstance as IAudioAssetInstance;
            if (_audioAssetInstance == null)
            {
                Debug.LogError($"{GetType().Name} requires an instance of type {typeof(IAudioAssetInstance)}");
            }
            else
            {
                _audioAssetInstance.AudioType = _audioType;
                _audioAssetInstance.Pitch = _pitch;
                _audioAssetInstance.Volume = _volume;
            }
        }
    }
}
