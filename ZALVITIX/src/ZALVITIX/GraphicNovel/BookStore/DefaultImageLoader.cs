/*
 * Serves the sprite already on a UI Image as a promise; with a null image the promise is never
 * settled.
 */
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace ZALVITIX.GraphicNovel.BookStore
{
    public class DefaultImageLoader : IImageLoader
    {
        private readonly Image _image;

        public DefaultImageLoader(Image image)
        {
            _image = image;
        }

        public IPromise<Sprite> GetImageAsync()
        {
            var result = new Promise<Sprite>();

            if (_image != null)
            {
                result.Resolve(_image.sprite);
            }

            return result;
        }
    }
}
