/*
 * Fills one review row with the speaker wrapped in 【】 and the spoken line. A null or empty value,
 * or an unset Text, leaves that field with whatever text it already had.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ALDELIX
{
    public class UIStoryReviewItem : MonoBehaviour
    {
        [SerializeField] private Text textCharacter;
        [SerializeField] private Text textSay;
        
        public void UpdateItem(string character, string say)
        {
            if (textCharacter != null && !string.IsNullOrEmpty(character))
            {
                textCharacter.text = $"【{character}】";
            }

            if (textSay != null && !string.IsNullOrEmpty(say))
            {
                textSay.text = say;
            }
        }
    }
}
