using System;
using System.Collections.Generic;

namespace ZALVITIX.Core.Assets
{
    /// <summary>
    /// Tracks which distinct objects are using one asset instance. UsageStateChanged carries that
    /// instance and is raised only when the tracker flips between unused and in use. Users are kept
    /// in a HashSet, so adding the same user twice counts once and a single removal clears it.
    /// </summary>
    public class AssetUsageTracker : IAssetUsageTracker
    {
        public event Action<IAssetInstance> UsageStateChanged;

        public bool IsInUse => _users.Count > 0;

        private readonly IAssetInstance _trackedAssetInstance;
        private readonly HashSet<object> _users;

        public AssetUsageTracker(IAssetInstance trackedAssetInstance)
        {
            _trackedAssetInstance = trackedAssetInstance;
            _users = new HashSet<object>();
        }

        public void AddUser(object user)
        {
            var wasInUse = IsInUse;

            _users.Add(user);

            // This fires for the change from zero users to one, and RemoveUser fires for one to
            // zero; adding a second user or removing an unknown one raises nothing.
            if (wasInUse != IsInUse)
            {
                OnUsageStateChanged();
            }
        }

        public void RemoveUser(object user)
        {
            var wasInUse = IsInUse;

            _users.Remove(user);

            if (wasInUse != IsInUse)
            {
                OnUsageStateChanged();
            }
        }

        private void OnUsageStateChanged()
        {
            UsageStateChanged?.Invoke(_trackedAssetInstance);
        }
    }
}
