/*
 * Points the inherited path at the character phiz textures and caches this object's Image.
 */
namespace ALDELIX
{
    public class DialogPhizAnimation : PhizAnimation
    {
        private void Awake()
        {
            path = "Textures/CharacterPhiz";
            myImage = transform.GetComponent<UnityEngine.UI.Image>();

        }
    }
}
