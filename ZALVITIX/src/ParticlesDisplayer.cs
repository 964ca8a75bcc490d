using UnityEngine;

public class ParticlesDisplayer : MonoBehaviour {
    public RectTransform imageTransform;



    /// <summary>
    /// Resets the position of the current particle system to a zero vector2.
    /// </summary>
    public void ResetPosition() {
        // Anchor-relative, so zero puts the pivot on its anchor point.
        imageTransform.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Moves the particle system to a specified position
    /// </summary>
    /// <param name="pos">The new position of the particle system</param>
    public void MoveToPosition(Vector3 pos) {
        // World-space position, unlike the anchor-relative one used by ResetPosition.
        imageTransform.position= pos;
    }

}
