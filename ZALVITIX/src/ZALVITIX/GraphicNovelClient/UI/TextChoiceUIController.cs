/*
 * Presents one choice as up to three option buttons, placed in fixed slot containers with one
 * spawned TextOptionUI per slot. ShowChoice filters and trims the options, spawns and wires each
 * button, then plays an in-transition timeline whose Option1 to Option3 tracks are bound to the
 * spawned animators. Without a timeline, it just enables the CanvasGroup. A click records the
 * selected button and passes its option to the current choice component. HideContainer later binds
 * that button to the out-timeline's Selected track and the others to its numbered tracks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Options;
using ZALVITIX.Core.UI;
using ZALVITIX.GraphicNovel.Audio;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    /// <summary>
    /// Shows container UI with up to three option texts to choose from
    /// </summary>
    public class TextChoiceUIController : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// _optionContainers needs at least this many entries, because GetOptionsToDisplay can
        /// return this many and each one is placed by index.
        /// </summary>
        private const int _maxOptions = 3;

        #endregion

        #region Inspector fields

        [SerializeField]
        private CanvasGroup _canvasGroup = null;

        [SerializeField]
        private GridLayoutGroup _optionGridLayout = null;

        [SerializeField]
        private Transform[] _optionContainers = null;

        [SerializeField]
        [Header("Directors")]
        private PlayableDirector _transitionInDirector = null;

        [SerializeField]
        private PlayableDirector _transitionOutDirector = null;

        #endregion

        #region Private fields

        /// <summary>
        /// One slot per container, indexed the same as _optionContainers; the timeline track number
        /// is the index plus one.
        /// </summary>
        private TextOptionUI[] _optionUIs = null;
        private TextOptionUI _optionPrefab = null;
        private IChoiceComponent _choiceComponent = null;
        private TextOptionUI _selectedTextOption = null;
        private bool _isPlayingAnimation = false;

        #endregion

        #region Properties

        public TextOptionUI SelectedTextOption
        {
            get
            {
                return _selectedTextOption;
            }
        }

        #endregion

        #region Unity methods

        public void Awake()
        {
            _optionPrefab = GraphicNovel.UI.PrefabManager.GetPrefab<TextOptionUI>("OptionText");

            _canvasGroup.DisableCanvasGroup();

            _optionUIs = new TextOptionUI[_maxOptions];
        }

        #endregion

        #region Choice protocol

        /// <summary>
        /// Display container with option text buttons
        /// </summary>
        public void ShowChoice(
            IChoiceComponent choiceComponent,
            IPremiumOptionChecker premiumOptionChecker,
            IAudioSFXPlayer sfxPlayer)
        {
            // This only logs. The new choice is still built and shown even while a transition is
            // running.
            if (_isPlayingAnimation)
            {
                Debug.Log(" already playing animation ");
            }

            _choiceComponent = choiceComponent;

            // Clear existing options
            ClearOptions();

            // Iterate options
            int optionIndex = 0;
            var options = GetOptionsToDisplay(choiceComponent.Options);
            foreach (var option in options)
            {
                // Instantiate prefab and place it into container
                var showPremiumOptionCost = option.IsPremium && premiumOptionChecker.HasAlreadyPurchased(option) == false;
                // Slots follow the filtered order, so the first displayed option lands in the
                // first container. A premium option shows its cost only if it is not yet
                // purchased, and the same flag picks the premium click sound below.
                _optionUIs[optionIndex] = TextOptionUI.Create(_optionPrefab, _optionContainers[optionIndex], true);
                // The selection handler is added before the sound handler, and the event invokes
                // them in that order, so Choose runs before the click sound plays.
                _optionUIs[optionIndex].OptionButtonClicked += OptionUI_OptionButtonClicked;
                _optionUIs[optionIndex].OptionButtonClicked += (IOption chosenOption, TextOptionUI textOptionUI) =>
                {
                    var uiSound = showPremiumOptionCost == true ? AudioConstants.UISounds.Button.PremiumOption : AudioConstants.UISounds.Button.AnyOption;
                    sfxPlayer.Play(uiSound);
                };

                // Init prefab by setting its properties
                _optionUIs[optionIndex].ShowTextOption(option as ITextOption, showPremiumOptionCost);

                ++optionIndex;
            }

            sfxPlayer.Play(AudioConstants.UISounds.Show.Choice);

            ShowContainer();
        }

        /// <summary>
        /// Hide option container and destroy its children
        /// </summary>
        public void Hide()
        {
            // This keeps the option objects so the out-transition can animate them. Reset destroys
            // them right after starting the same transition.
            HideContainer();
        }

        /// <summary>
        /// Hide option container and destroy its children
        /// </summary>
        public void Reset()
        {
            HideContainer();
            ClearOptions();
        }

        /// <summary>
        /// Layout container; options are always centered
        /// </summary>
        public void SetAlignment(TextAnchor alignment)
        {
            _optionGridLayout.childAlignment = TextAnchor.MiddleCenter;
        }

        #endregion

        #region Privates

        private void ShowContainer()
        {
            if (_transitionInDirector != null && _transitionInDirector.playableAsset != null)
            {
                foreach (var playableBinding in _transitionInDirector.playableAsset.outputs)
                {
                    for (var i = 0; i < _optionUIs.Length; i++)
                    {
                        // Track names are 1-based, so Option1 binds slot 0. A slot left null, for
                        // example the third when only two options were shown, leaves its track
                        // unbound.
                        if (playableBinding.streamName == "Option" + (i + 1) && _optionUIs[i] != null)
                        {
                            _transitionInDirector.SetGenericBinding(
                                playableBinding.sourceObject,
                                _optionUIs[i].Animator
                            );
                        }
                    }
                }

                _transitionInDirector.Play();
                StartCoroutine(Coroutine_inAnimation(_transitionInDirector));
            }
            else
            {
                // The CanvasGroup is enabled here only when there is no in-transition timeline.
                _canvasGroup.EnableCanvasGroup();
            }
        }

        private void HideContainer()
        {
            if (_optionUIs != null && _transitionOutDirector != null && _transitionOutDirector.playableAsset != null)
            {
                // Removing the selected button shifts the rest down. With A, B and C shown and B
                // chosen, Option1 gets A, Option2 gets C and Selected gets B.
                var nonSelectedOptionUIs = _optionUIs
                    .Where(option => option != _selectedTextOption)
                    .ToArray();

                foreach (var playableBinding in _transitionOutDirector.playableAsset.outputs)
                {
                    if (playableBinding.streamName == "Selected" && _selectedTextOption != null)
                    {
                        _transitionOutDirector.SetGenericBinding(
                            playableBinding.sourceObject,
                            _selectedTextOption.Animator
                        );
                    }

                    if (nonSelectedOptionUIs.Length > 0)
                    {
                        for (var i = 0; i < nonSelectedOptionUIs.Length; i++)
                        {
                            if (playableBinding.streamName == "Option" + (i + 1) && nonSelectedOptionUIs[i] != null)
                            {
                                _transitionOutDirector.SetGenericBinding(
                                    playableBinding.sourceObject,
                                    nonSelectedOptionUIs[i].Animator
                                );
                            }
                        }
                    }
                }

                _transitionOutDirector.Play();
                StartCoroutine(Coroutine_inAnimation(_transitionOutDirector));
            }
            else
            {
                _canvasGroup.DisableCanvasGroup();   
            }
        }

        /// <summary>
        /// Destro existing option text buttons
        /// </summary>
        private void ClearOptions()
        {
            // The selection is reset so that a later hide does not bind a destroyed button to the
            // Selected track.
            _selectedTextOption = null;

            foreach (var optionUI in _optionUIs)
            {
                if(optionUI != null)
                {
                    optionUI.DestroyObject();
                }
            }
        }

        /// <summary>
        /// Chosen option
        /// </summary>
        private void OptionUI_OptionButtonClicked(IOption option, TextOptionUI textOptionUI)
        {
            // The selection is stored before notifying, so if Choose leads to a hide within the
            // same call, HideContainer already knows which button is selected.
            _selectedTextOption = textOptionUI;

            // Notifies the underline component
            _choiceComponent.Choose(option);
        }

        private IEnumerable<IOption> GetOptionsToDisplay(IEnumerable<IOption> options)
        {
            var toReturn = new List<IOption>();
            foreach (var option in options)
            {
                // Should filter no available options before sort
                // so that / if we don't have 3 premium options available
                // We guarantee normal options will pass filter
                if (option.IsAvailable == false || option is TimeoutOption)
                {
                    continue;
                }
                toReturn.Add(option);
            }

            
            // Options are reordered and cut only when more than three remain; three or fewer keep
            // their given order.
            if (toReturn.Count > _maxOptions)
            {
                // Reorder scripty options by IsPremium ascending so that
                // we will sort out premium title on top and rest are normal
                toReturn.Sort((o1, o2) =>
                {
                    // Premium options get key 0 and normal ones key 1, so premium options sort
                    // first.
                    var p1 = o1.IsPremium ? 0 : 1;
                    var p2 = o2.IsPremium ? 0 : 1;
                    return p1 - p2;
                });
                
                // Example with four premium options P1 to P4 and one normal option N: the sorted
                // list is P,P,P,P,N and the count is 4, so index 2 is replaced by N from index 4
                // and the cut leaves P,P,N. When every option is premium, the condition fails and
                // the first three premium options stay.
                var premiumOptionCount = GetPremiumOptionCount(toReturn);
                // In a case where premium options exceed 3
                // we sort out the fisrt 2 premium options and the first normal one
                if (premiumOptionCount >= _maxOptions && premiumOptionCount < toReturn.Count)
                {
                    // After sorting, index premiumOptionCount holds the first normal option. It
                    // overwrites the third premium option, which is then gone from the list.
                    toReturn[2] = toReturn[premiumOptionCount];
                }
                
                // Keeps the first three; for example, six options lose indices 3 to 5.
                toReturn.RemoveRange(_maxOptions, toReturn.Count - _maxOptions);
            }

            return toReturn;
        }

        private int GetPremiumOptionCount(IEnumerable<IOption> options)
        {
            var result = 0;
            foreach (var option in options)
            {
                if (option.IsPremium)
                {
                    result++;
                }
            }

            return result;
        }

        private IEnumerator Coroutine_inAnimation(PlayableDirector director, Action onFinish = null)
        {
            _isPlayingAnimation = true;
            // Waits the timeline's full length in scaled time, and the flag stays raised for that
            // long.
            yield return new WaitForSeconds((float)director.duration);
            _isPlayingAnimation = false;

            onFinish?.Invoke();
        }


        #endregion
    }
}
