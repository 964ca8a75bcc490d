namespace ZALVITIX.Core.Assets {
    using UnityEngine;
    using System;
    using RSG;

    /// <summary>
    /// Asset package loader loads asset packages asynchroneously.
    /// </summary>
    public interface IAssetPackageLoader<T> where T: UnityEngine.Object {

        /// <summary>
        /// Resolves with the loaded package as Unity object type T.
        /// </summary>
        IPromise<T> LoadAssetPackageAsync();

    }
}
