/*
 * Icon-and-text UI row: Create instantiates the prefab under a parent with worldPositionStays
 * false so it keeps its prefab-local layout, and Initialize then sets its image sprite and
 * TextMesh Pro description.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.Core.UI
{
    public class IconDescriptionUI : MonoBehaviour
    {
        [SerializeField] private Image _image;

        [SerializeField] private TMP_Text _description;

        public static IconDescriptionUI Create(IconDescriptionUI prefab, Transform parent)
        {
            var instance = Instantiate(prefab);
            instance.transform.SetParent(parent, false);

            return instance;
        }

        public void Initialize(Sprite sprite, string description)
        {
            _image.sprite = sprite;
            _description.text = description;
        }
    }
}
