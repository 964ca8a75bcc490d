/*
 * Gives a chapter reward popup its reward sprite, the chapter the reward belongs to, a bonus
 * amount, and callbacks for confirming or tapping the overlay.
 */
using System;
using ZALVITIX.GraphicNovel.BookStore;
using ZALVITIX.GraphicNovel.UI;
using ZALVITIX.Mobile;
using UnityEngine;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class ChapterRewardPopupProperties : IWindowProperties
    {
        public Sprite RewardSprite { get; set; }
        public Chapter Chapter { get; set; }
        public int BonusAmount { get; set; }
        public Action OnClickConfirmButton { get; set; }
        public Action OnClickOverlayButton { get; set; }
    }
}
