using System;
using UnityEngine;

namespace ZALVITIX.Mobile.Control
{
    /// <summary>
    /// An object that blocks time from passing in the application.
    /// </summary>
    public interface ITimeBlock
    {
        /// <summary>
        /// The float gives the amount of time being blocked.
        /// </summary>
        event Action<float> BlockTime;
    }
}
