/*
 * Displays one speaker's group of chat messages, with the speaker's portrait, name and an optional
 * arrow. InstantMessageUI creates a group, calls Init with a character, then parents message views
 * under it and uses the show and layout setters to restyle it for narration.
 */
using ZALVITIX.Core.Assets;
using ZALVITIX.GraphicNovel.Assets;
using ZALVITIX.GraphicNovel.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class IMDialogGroupUI : ThemeUiElement
    {
        [SerializeField]
        Image _portrait;
        [SerializeField]
        Text _name;
        [SerializeField]
        GameObject _arrow;
        [SerializeField]
        VerticalLayoutGroup _verticalLayoutGroup;
        public RectTransform RectTransform
        {
            get { return transform as RectTransform; }
        }

        public IGraphicNovelCharacter Character { get; private set; }

        public void Init(IGraphicNovelCharacter c)
        {
            // A null character logs an error and leaves Character and the visuals as they were, so
            // Character can stay null.
            if (c == null)
            {
                Debug.LogErrorFormat("Null character in {0}", GetType().Name);
                return;
            }
            Character = c;
            // A character without an avatar clears the portrait sprite instead of failing.
            _portrait.sprite = Character.Avatar?.Sprite;
            _name.text = Character.Name;
        }

        public void ShowArrow(bool bShow)
        {
            // Unlike the portrait and layout setters, this one has no null guard, so the arrow
            // reference must be assigned.
            _arrow.SetActive(bShow);
        }

        public void ShowPortrait(bool bShow)
        {
            if (_portrait != null)
            {
                _portrait.gameObject.SetActive(bShow);
            }
        }

        public void SetGroupPadding(RectOffset rectOffset)
        {
            if (_verticalLayoutGroup != null)
            {
                _verticalLayoutGroup.padding = rectOffset;
            }
        }

        public void SetGroupChildControlWidth(bool active)
        {
            if (_verticalLayoutGroup != null)
            {
                _verticalLayoutGroup.childControlWidth = active;
            }
        }
        
    }
}
