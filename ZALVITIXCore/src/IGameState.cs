using System.Collections.Generic;

namespace ZALVITIX.Core {
    /// <summary>
    /// In general, the IGameState contains all information about the current playthrough of an episode, especially all changeable data by feedbacks (e.g. marker and question data).
    /// </summary>
    public interface IGameState : IBaseContainer<IMarker>, IResettable {
        /// <summary>
        /// Copies marker values of markers in the given 'markers' to this episode
        /// </summary>
        void CopyMarkerValues(IEnumerable<IMarker> markers);
    }
}
