/*
 * Shows a splash scene while the main scene loads additively in the background, then reveals the
 * main scene and unloads the splash. Start plays the intro transition and, through LoadScene, runs
 * a minimum-display timer alongside a load that is held back from activating. Once loading reaches
 * its held state, ActivateSceneAsync waits for the timer, plays the out transition, lets the scene
 * activate, and then the splash scene is unloaded after a delay. The flags _isShownForDuration and
 * _isPlayingAnimation are how these parallel coroutines wait on each other.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

namespace ZALVITIX.Mobile.Control
{
    public class ClientSceneManager : MonoBehaviour
    {
        [SerializeField] private int _splashScreenScene;
        [Header("Scene Build Indicies")]
        [SerializeField] private int _mainScene = 1;

        [Header("Timing")]
        [SerializeField] private float _splashScreenDuration = 1.5f;
        [SerializeField] private float _delayMs = 250;
        [Header("Directors")]
        [SerializeField] private PlayableDirector _splashScreenTransitionInDirector;
        [SerializeField] private PlayableDirector _splashScreenTransitionOutDirector;
        [SerializeField] private ITimeBlock _timeBlocker;

        private Coroutine _transtitionCoroutine;
        private bool _isPlayingAnimation = false;
        private bool _isShownForDuration = false;
        private float _blockedTime;
        AsyncOperation _loadSceneAsync;

        private void Awake()
        {
            if (_timeBlocker != null)
            {
                // Keeps only the latest reported value; UnloadScene reads it to lengthen the delay
                // before the splash scene is removed.
                _timeBlocker.BlockTime += (float blockedTime) =>
                {
                    _blockedTime = blockedTime;
                };
            }

            SceneManager.sceneLoaded += SceneManager_SceneLoaded;
        }

        private void Start()
        {
            LoadScene(_mainScene);
            StartCoroutine(Coroutine_PlayTranstition(_splashScreenTransitionInDirector));
        }

        private void LoadScene(int scene)
        {
            // Both coroutines run in parallel; activation later waits on the flag that the timer
            // sets.
            StartCoroutine(WaitForSplashScreenDuration());
            StartCoroutine(LoadSceneAdditiveAsync(scene, OnFinishLoadingScene));
        }

        private void OnFinishLoadingScene()
        {
            StartCoroutine(ActivateSceneAsync(() => { UnloadScene(_splashScreenScene); }));
        }

        private void UnloadScene(int scene)
        {
            // Only blocked time beyond the splash duration adds delay, clamped at zero: with
            // _blockedTime 2.5 and duration 1.5 this gives 1.0, plus _delayMs 250 / 1000 = 0.25,
            // so the wait is 1.25 seconds.
            float delayMs = Math.Max(_blockedTime - _splashScreenDuration, 0);
            StartCoroutine(UnloadSceneAsync(scene, (_delayMs / 1000f) + delayMs));
        }

        private IEnumerator Coroutine_PlayTranstition(PlayableDirector director, Action onFinish = null)
        {
            if (director != null && director.playableAsset != null)
            {
                director.Play();
                _isPlayingAnimation = true;
            }

            // Waits for the director's duration even when it was not played, and for zero seconds
            // when there is no director.
            yield return new WaitForSeconds(director != null ? (float)director.duration : 0f);

            _isPlayingAnimation = false;
            onFinish?.Invoke();
        }

        private IEnumerator LoadSceneAdditiveAsync(int sceneBuildIndex, Action onFinish = null)
        {
            _loadSceneAsync = SceneManager.LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Additive);
            _loadSceneAsync.allowSceneActivation = false;  // Prevent scene from activating immediately, load everything while the splash screen is shown

            // With activation withheld, Unity's load progress stops at 0.9, so this loop ends once
            // loading is finished but the scene is not yet active.
            while (_loadSceneAsync.progress < 0.9f)
            {
                yield return new WaitForEndOfFrame();
            }

            Scene scene = SceneManager.GetSceneByBuildIndex(sceneBuildIndex);
            onFinish?.Invoke();
        }

        private IEnumerator WaitForSplashScreenDuration()
        {
            float elapsedTime = 0f;
            _isShownForDuration = false;

            // Accumulates scaled frame time, so a changed time scale stretches or shortens the
            // minimum display.
            while (elapsedTime < _splashScreenDuration)
            {
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            _isShownForDuration = true;
        }

        private IEnumerator ActivateSceneAsync(Action onFinish = null)
        {
            while (!_isShownForDuration)     // Waiting for the splash screen duration
            {
                yield return new WaitForEndOfFrame();
            }

            _splashScreenTransitionOutDirector.Play();
            _loadSceneAsync.allowSceneActivation = true;

            // Continues only after the scene has finished activating and the out transition is no
            // longer playing.
            while (!_loadSceneAsync.isDone || _splashScreenTransitionOutDirector.state == PlayState.Playing)
            {
                yield return new WaitForEndOfFrame();
            }

            onFinish?.Invoke();
        }

        private IEnumerator UnloadSceneAsync(int sceneBuildIndex, float delay, Action onFinish = null)
        {
            // Keeps the splash scene loaded until the intro transition has finished.
            while (_isPlayingAnimation)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(delay);

            AsyncOperation unloadSceneAsync = SceneManager.UnloadSceneAsync(sceneBuildIndex);

            while (!unloadSceneAsync.isDone)
            {
                yield return unloadSceneAsync;
            }

            onFinish?.Invoke();
        }

        private void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // An additive load does not make the new scene active, so the main scene is set active
            // here when it arrives.
            if (scene.buildIndex == _mainScene)
            {
                SceneManager.SetActiveScene(scene);
            }
        }
    }
}
