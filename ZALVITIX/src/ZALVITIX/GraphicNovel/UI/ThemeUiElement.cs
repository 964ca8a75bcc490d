/*
 * Tags a UI prefab with the serialized id that UiPrefabData indexes it by.
 */
using UnityEngine;


namespace ZALVITIX.GraphicNovel.UI
{
    public class ThemeUiElement : MonoBehaviour
    {
        [Header("Theme UI Id")]
        [SerializeField]
        private string _id;

        public string Id
        {
            get { return _id; }
        }
    }
}
