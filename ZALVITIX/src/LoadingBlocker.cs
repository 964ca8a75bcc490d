using UnityEngine;

/// <summary>
/// The overlay that blocks input while something loads. Instance is the one in the open scene,
/// if any.
/// </summary>
public class LoadingBlocker : MonoBehaviour
{
    public static LoadingBlocker Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void Hide(bool animated)
    {
        gameObject.SetActive(false);
    }
}
