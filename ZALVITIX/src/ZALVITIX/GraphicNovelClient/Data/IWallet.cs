/*
 * Exposes read-only key and diamond balances, each with an event carrying the updated integer
 * amount.
 */
using System;
using ZALVITIX.Core.Utils;

namespace ZALVITIX.GraphicNovelClient.Data
{
    public interface IWallet
    {
        int Keys { get; }
        int Diamonds { get; }

        event Action<int> KeysUpdated;
        event Action<int> DiamondsUpdated;
    }
}
