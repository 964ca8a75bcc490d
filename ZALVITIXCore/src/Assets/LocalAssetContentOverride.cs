/*
 * Keeps an inspector-edited list of asset content overrides in which only each entry's override
 * object may change, and raises an event when one does. OnValidate restores each entry's asset ID
 * and name from a snapshot of the previous values, undoes entries added or removed in the
 * inspector and records a changed override. Update then raises AssetContentOverrideChanged on the
 * next frame. AddAssetContentEntry adds entries through code and updates the snapshot at the same
 * time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0649

namespace ZALVITIX.Core.Assets
{
    public class LocalAssetContentOverride : MonoBehaviour
    {
        public event Action<AssetContentData> AssetContentOverrideChanged;
        
        [SerializeField]
        List<AssetContentData> _assetContentOverrides;
        List<AssetContentData> _previousValues;

        bool _pendingOverrideTrigger;
        AssetContentData _pendingOverrideData;

        public void AddAssetContentEntry(string assetID, string name) {
            AssetContentData data = new AssetContentData {
                AssetID = assetID,
                Name = name
            };
            if (_previousValues == null) {
                // The snapshot is seeded from the current list on first use so that both counts
                // stay equal and OnValidate does not throw away the new entry.
                _previousValues = new List<AssetContentData>(_assetContentOverrides);
            }
            _assetContentOverrides.Add(data);
            _previousValues.Add(data);
        }

        public void ClearAllEntries() {
            _assetContentOverrides.Clear();

            if (_previousValues != null) {
                _previousValues.Clear();
            }
        }

        void Update() {
            if (_pendingOverrideTrigger) {
                OnAssetContentOverrideChanged(_pendingOverrideData);
                // The flag is cleared after the event fires, so each recorded change is raised
                // once, in a frame after OnValidate.
                _pendingOverrideTrigger = false;
            }
        }
    
        void OnValidate() {
            if (_assetContentOverrides == null) {
                _assetContentOverrides = new List<AssetContentData>();
            }

            if (_previousValues == null) {
                _previousValues = new List<AssetContentData>();
            }

            // A difference in count means entries were added or removed in the inspector, so the
            // list is reset to the snapshot.
            if (_assetContentOverrides.Count != _previousValues.Count) {
                _assetContentOverrides.Clear();
                _assetContentOverrides.AddRange(_previousValues);
            }
        
            for (int i = 0; i < _assetContentOverrides.Count; i++) {
                AssetContentData overrideEntry = _assetContentOverrides[i];
                AssetContentData previousEntry = _previousValues[i];

                // can't override asset identification
                overrideEntry.AssetID = previousEntry.AssetID;
                overrideEntry.Name = previousEntry.Name;
                _assetContentOverrides[i] = overrideEntry;

                // Only the last changed entry in the loop is kept: if entries 0 and 2 both change
                // in one validation, only entry 2 raises the event. Setting an override to null
                // raises nothing.
                if (overrideEntry.AssetContentOverride != null && overrideEntry.AssetContentOverride != previousEntry.AssetContentOverride) {
                    _pendingOverrideTrigger = true;
                    _pendingOverrideData = overrideEntry;
                }
            }

            _previousValues.Clear();
            _previousValues.AddRange(_assetContentOverrides);
        }

        void OnAssetContentOverrideChanged(AssetContentData data) {
            AssetContentOverrideChanged?.Invoke(data);
        }

        [Serializable]
        public struct AssetContentData {
            public string Name;
            public string AssetID;
            public UnityEngine.Object AssetContentOverride;
        }
    }
}
