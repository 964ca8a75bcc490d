/*
 * Package implementation that holds no content. It reports itself as loaded, so code that loads
 * only when IsLoaded is false never calls LoadAsync, which would reject with
 * NotSupportedException. Reading RawAssetPackage or calling Unload logs an error, and
 * RawAssetPackage returns default(T).
 */
using System;
using RSG;
using UnityEngine;

namespace ZALVITIX.Core.Assets
{
    public class NullAssetPackage<T> : IAssetPackage<T>
    {
        public T RawAssetPackage
        {
            get
            {
                Debug.LogErrorFormat("{0} does not support {1}", GetType(), "RawAssetPackage");
                return default(T);
            }
        }

        public string URL => string.Empty;

        public bool IsLoaded => true;

        public string ID => string.Empty;

        public IPromise LoadAsync()
        {
            return Promise.Rejected(new NotSupportedException(string.Format("{0} does not support {1}", GetType(), "LoadAsync")));
        }

        public void Unload()
        {
            Debug.LogErrorFormat("{0} does not support {1}", GetType(), "Unload");
        }


        public IAssetPackageContentLoaderRegistry ContentLoaderRegistry => new NullAssetPackageContentLoaderRegistry();
    }
}
