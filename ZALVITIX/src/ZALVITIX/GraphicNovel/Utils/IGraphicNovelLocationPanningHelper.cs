/*
 * Computes a safe pan offset from a target offset and a location size, alongside a viewport helper
 * and a safe frame percentage.
 */
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Utils
{
    public interface IGraphicNovelLocationPanningHelper
    {
        ViewportHelper ViewportHelper { get; }
        float SafeFramePercent { get; }

        Vector3 GetSafePanOffset( Vector3 targetOffset, Vector2 locationSize );
    }
}
