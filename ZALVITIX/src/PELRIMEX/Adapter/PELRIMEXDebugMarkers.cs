/*
 * Renders a debug page that lists every marker in the current episode's game state as "title :
 * value" lines. Draw rebuilds the text on every call from the episode held by the playback
 * controller given to the constructor, so the page follows the live state. Values of bool, int and
 * string markers are shown, and other marker types print an empty value.
 */
using ZALVITIX.Core;
using ZALVITIX.Core.Client;
using System.Collections.Generic;
using System.Text;

namespace PELRIMEX.Adapter
{
    public class PELRIMEXDebugMarkers : BaseDebugPage
    {
        public PELRIMEXDebugMarkers(PELRIMEXEpisodePlaybackController episodePlaybackController)
        {
            _episodePlaybackController = episodePlaybackController;
        }


        public override string Title
        {
            get
            {
                return "Markers";
            }
        }


        readonly PELRIMEXEpisodePlaybackController _episodePlaybackController;


        public override void Draw()
        {
            DrawTextArea(GetMarkersInfo());
            DrawCompleteDebugPage();
        }


        string GetMarkersInfo()
        {
            IEpisode currentEpisode = _episodePlaybackController.CurrentEpisode;
            StringBuilder markersInfo = new StringBuilder("Current Markers:\n\n");
            markersInfo.Append(GetMarkerList(currentEpisode));
            return markersInfo.ToString();
        }


        string GetMarkerList(IEpisode episode)
        {
            // With no current episode, the page shows only the "Current Markers:" header.
            if (episode == null)
                return string.Empty;
            return GetMarkerList(episode.GameState);
        }


        string GetMarkerList(IGameState gameState)
        {
            StringBuilder markerInfo = new StringBuilder();
            // The explicit cast needs the game state to implement IEnumerable<IMarker>; otherwise
            // it throws InvalidCastException.
            foreach (IMarker marker in (IEnumerable<IMarker>)gameState)
            {
                markerInfo.AppendLine(GetMarkerInfo(marker));
            }
            return markerInfo.ToString();
        }


        string GetMarkerInfo(IMarker marker)
        {
            return string.Format("{0} : {1}", marker.Title, GetMarkerValueString(marker));
        }


        string GetMarkerValueString(IMarker marker)
        {
            if (marker is IMarker<bool>)
            {
                return (marker as IMarker<bool>).Value.ToString();
            }
            else if (marker is IMarker<int>)
            {
                return (marker as IMarker<int>).Value.ToString();
            }
            else if (marker is IMarker<string>)
            {
                return (marker as IMarker<string>).Value;
            }
            // A marker of any other value type prints as "Title : " with nothing after the colon.
            return string.Empty;
        }
    }
}
