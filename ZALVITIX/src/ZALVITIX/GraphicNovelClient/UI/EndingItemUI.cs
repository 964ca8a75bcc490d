/*
 * Shows one ending entry: the achievement's title when it is marked as collected, otherwise a
 * fixed placeholder text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovelClient.UI
{
    public class EndingItemUI : MonoBehaviour
    {
        [SerializeField]
        private Text _title;

        private readonly string UncollectStr = "未收集";

        public void Init(Core.AchievementMarker achievement)
        {
            if (achievement.Value)
                _title.text = achievement.Title;
            else
                _title.text = UncollectStr;
        }
    }
}
