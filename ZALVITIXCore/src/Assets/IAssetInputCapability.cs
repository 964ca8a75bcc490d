namespace ZALVITIX.Core.Assets {

    /// <summary>
    /// Input capabilities allow binding to another asset / asset behaviour
    /// or accessing its functionality or meta infos.
    /// 
    /// As this may not always be required and/or available there are two
    /// different ways to specify content / values:
    /// 1. use named properties and a source dictionary with "favorite"/standard values
    /// 2. if the named property does not exist in the dictionary, then a placeholder image bound to the input is used 
    ///    (to render any actual content of the input an instance of its required asset is necessary (again through setter injection)
    /// </summary>
    public interface IAssetInputCapability : IAssetCapability {
        /// <summary>
        /// ID of the asset this input needs. Changes to it are announced through
        /// RequiredAssetChanged.
        /// </summary>
        string RequiredAssetID {
            get;
        }

        /// <summary>
        /// Representation type required together with RequiredAssetID, so matching by asset ID
        /// alone is not enough.
        /// </summary>
        string RequiredAssetRepresentationType {
            get;
        }

        /// <summary>
        /// can contain any kind of asset instance
        /// </summary>
        IAssetInstance CurrentAssetInputInstance {
            get;
        }

        /// <summary>
        /// Testing alternative approach to avoid the above problem with the setter necessarily
        /// being cast to a specific asset instance type
        /// </summary>
        IAssetInstance ParentAssetInstance {
            // The setter lets the owning instance be injected after creation, matching the
            // setter-injection approach described for inputs.
            get;
            set;
        }

		/// <summary>
		/// Event triggered when the requirement for the input asset has been changed
		/// </summary>
        event System.Action<IAssetInputCapability> RequiredAssetChanged;

        /// <summary>
        /// Carries no payload. Read CurrentAssetInputInstance after it fires.
        /// </summary>
        event System.Action AssetInstanceChanged;

        /// <summary>
        /// Property route of the two described above; it binds named values.
        /// </summary>
        void SetAssetInputProperty(IAssetInputProperty assetInputProperty);

        /// <summary>
        /// Instance route; it binds a concrete asset instance as the input content.
        /// </summary>
        void SetAssetInputInstance(IAssetInstance assetInstance);
    }

    /// <summary>
    /// each input capability is specific to a certain type of asset instance ("ITextAssetInstance") and not a generic IAssetInstance
    /// e.g. to allow addressing the required methods of a text asset (this avoids type casting of the declaration in representations)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IAssetInputCapability<T> : IAssetInputCapability where T:class, IAssetInstance{
        /// <summary>
        /// The new keyword hides the base member with a typed one. Implementations supply both, and
        /// callers using the non-generic interface get the base IAssetInstance.
        /// </summary>
        new T CurrentAssetInputInstance {
            get;
        }
    }
}
