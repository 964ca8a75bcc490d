/*
 * Loads one image asynchronously and resolves an RSG promise with a Unity Sprite.
 */
using RSG;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.BookStore
{
    public interface IImageLoader
    {
        IPromise<Sprite> GetImageAsync();
    }
}
