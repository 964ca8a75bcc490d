/*
 * MonoBehaviour that holds a serialized reference to a CustomIosUiLayoutData asset; its Awake does
 * nothing.
 */
using UnityEngine;

namespace ZALVITIX.Core.UI
{
    using ZALVITIX.Core.Client.Info;
    using UnityEngine.UI;

    public class CustomUiLayoutController : MonoBehaviour
    {
        [SerializeField]
        private CustomIosUiLayoutData _iosCustomUiLayouts;

        void Awake()
        {
        }
    }
}
