/*
 * Drives the first listed webcam through a Unity WebCamTexture. Play starts a coroutine that asks
 * for camera permission and then creates and starts the texture; once the texture exists, later
 * calls only resume it. Update polls each frame until the texture reports real dimensions, then
 * raises StartEvent with it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class WebCamPlayer : MonoBehaviour
    {
        private WebCamTexture _webCamTex = null;
        private bool _bReady = false;

        public WebCamStartEvent StartEvent = new WebCamStartEvent();

        private void Start()
        {
        }

        private void Update()
        {
            // Dimensions stay small until frames arrive, so the 100-pixel check waits for a live
            // feed, and _bReady stops the event from firing on every frame.
            if (!_bReady && _webCamTex && _webCamTex.width > 100 && _webCamTex.height > 100)
            {
                _bReady = true;
                StartEvent.Invoke(_webCamTex);
            }
        }

        private void OnDestroy()
        {
            if (_webCamTex)
            {
                _webCamTex.Stop();
                _webCamTex = null;
            }
        }

        private IEnumerator DoPlay()
        {
            yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);

            if (Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                var devices = WebCamTexture.devices;
                // With no device the texture stays null, so a later Play retries from the start.
                if (devices == null || devices.Length == 0) yield break;
                var devStr = devices[0].name;

                if (_webCamTex == null)
                {
                    _webCamTex = new WebCamTexture(devStr, 1280, 720);
                }

                _bReady = false;
                _webCamTex.Play();
            }
        }

        public void Play()
        {
            if (_webCamTex == null)
            {
                // Started by name, so renaming DoPlay breaks this call.
                StartCoroutine("DoPlay");
            }
            else
            {
                if (!_webCamTex.isPlaying) _webCamTex.Play();
            }
        }

        public void Pause()
        {
            if (_webCamTex == null) DebugUtil.Error("webCamTex is NULL !!!", true);
            else
            {
                if (_webCamTex.isPlaying) _webCamTex.Pause();
            }
        }

        public void Stop()
        {
            if (_webCamTex == null) DebugUtil.Error("webCamTex is NULL !!!", true);
            else _webCamTex.Stop();
        }
    }
}
