/*
 * Spins a loading indicator image about its Z axis each frame while active, scaled by frame time
 * so the default 300 degrees per second holds at any frame rate.
 */
using ZALVITIX.Core.UI;
using ZALVITIX.GraphicNovel.BookStore;
using UnityEngine;
using UnityEngine.UI;

public class GrayOverlayUI : MonoBehaviour
{   
    public string WindowID 
    { 
        get { return "Overlay.Gray"; }
    }

    [SerializeField]
    private Image _loadingIndicator;

    [SerializeField]
    private float _loadingIndicatorRotationSpeed = 300.0f;

    private void Update()
    {
        this._loadingIndicator.transform.Rotate(Vector3.forward * _loadingIndicatorRotationSpeed * Time.deltaTime);
    }
}
