/*
 * Gives deserializers lookups into an episode as delegates. Each delegate calls the episode
 * factory again when it is invoked, not when the property is read, so a lookup uses whatever
 * episode the factory returns at that moment. A null episode makes any lookup throw.
 */
using System;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Localization;

namespace ZALVITIX.Core.IO {
    public class EpisodeDeserializerDependenciesProvider : IDeserializerDependenciesProvider {
        private readonly Func<IEpisode> _getEpisode;

        public Func<string, IModuleComponent> GetComponent { get { return (string id) => GetEpisode()?.Components.Get(id); } }
        public Func<string, IMarker> GetMarker { get { return GetMarkerFromGameState; } }
        public Func<string, IFeedback> GetFeedback { get { return (string id) => GetEpisode()?.Feedback.Get(id); } }
        public Func<string, ICondition> GetCondition { get { return (string id) => GetEpisode()?.Conditions.Get(id); } }
        public Func<ILocalizedTextSource> GetLocalizedTextSource { get { return () => GetEpisode()?.LocalizedTextSource; } }
        public Func<string> GetCurrentNodeID { get { return () => GetEpisode()?.CurrentNode.ID; } }
        public Func<string, string> GetAssetIdForInstanceId { get { return GetAssetIdForInstance; } }

        public EpisodeDeserializerDependenciesProvider(Func<IEpisode> getEpisode) {
            _getEpisode = getEpisode;
        }

        /// <summary>
        /// A null episode raises an exception here, and every lookup in this class goes through
        /// this method.
        /// </summary>
        private IEpisode GetEpisode() {
            IEpisode episode = _getEpisode();
            if (episode == null) {
                throw new Exception($"Null episode in {GetType()}");
            }
            return episode;
        }

        /// <summary>
        /// Asks each staging in list order and returns the first asset id that is neither null nor
        /// empty. For example, if the first staging returns "" and the second "tree", the result is
        /// "tree". It returns null when no staging gives one.
        /// </summary>
        private string GetAssetIdForInstance(string assetInstanceID) {
            var stagings = GetEpisode()?.Stagings;
            if (stagings != null) {
                foreach (var staging in stagings) {
                    var result = staging.GetAssetIdForInstance(assetInstanceID);
                    if (!string.IsNullOrEmpty(result))
                        return result;
                }
            }

            return null;
        }
        
        private IMarker GetMarkerFromGameState(string id) {
            return GetEpisode()?.GameState.Get(id);
        }
    }
}
