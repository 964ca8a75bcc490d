/*
 * Debug page that prints the markers of the episode currently held by an
 * EpisodePlaybackController, as a read-only text area above its child pages. Each marker becomes
 * one "title : value" line. Bool, int and string values are printed, and any other marker type
 * shows an empty value.
 */
using ZALVITIX.Core.Episodes;
using System.Text;
using UnityEngine;

namespace ZALVITIX.Core.Client
{
    public class DebugMarkers : BaseDebugPage
    {
        readonly EpisodePlaybackController _episodePlaybackController;

        public override string Title { get { return "Markers"; } }

        public DebugMarkers(EpisodePlaybackController episodePlaybackController)
        {
            _episodePlaybackController = episodePlaybackController;
        }

        public override void Draw()
        {
            DrawTextArea(GetMarkersInfo());
            DrawCompleteDebugPage();
        }

        string GetMarkersInfo()
        {
            var episode = _episodePlaybackController.CurrentEpisode;
            StringBuilder builder = new StringBuilder("Current Markers:\n\n");
            builder.Append(GetMarkerList(episode));            
            return builder.ToString();
        }

        string GetMarkerList(IEpisode episode)
        {
            // Without a current episode, only the header text is shown.
            if (episode == null) {
                return string.Empty;
            }

            return GetMarkerList(episode.GameState);
        }

        string GetMarkerList(IGameState gameState)
        {
            StringBuilder builder = new StringBuilder();
            // The game state is enumerated directly as a sequence of markers, one line each.
            foreach (var marker in gameState) {
                builder.AppendLine(GetMarkerInfo(marker));
            }

            return builder.ToString();
        }

        string GetMarkerInfo(IMarker marker)
        {
            return string.Format("{0} : {1}", marker.Title, GetMarkerValueString(marker));
        }

        string GetMarkerValueString(IMarker marker)
        {
            // The checks go by the marker's generic value type; for example, an IMarker<int>
            // holding 3 yields "Title : 3". A string marker with a null value prints an empty
            // value, because string.Format renders null as empty.
            if (marker is IMarker<bool>) {
                return (marker as IMarker<bool>).Value.ToString();
            } else if (marker is IMarker<int>) {
                return (marker as IMarker<int>).Value.ToString();
            } else if (marker is IMarker<string>) {
                return (marker as IMarker<string>).Value;
            } else {
                return string.Empty;
            }
        }
    }
}
