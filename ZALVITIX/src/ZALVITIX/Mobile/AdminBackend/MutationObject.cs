/*
 * Serializable record of one value change: an amount, the operation name held in Modifier, the
 * currency it applies to and a describing event, with a ToString formatted as indented lines for
 * logging.
 */
using System;

namespace ZALVITIX.Mobile.AdminBackend
{
    [Serializable]
    public class MutationObject
    {
        public int Amount;
        public string Modifier;
        public string Currency;
        public string EventDescriptor;

        public string Checksum
        {
            get { return string.Empty; }
        }

        public override string ToString()
        {
            return $"  Amount: {Amount}\n  Modifier: {Modifier}\n  Currency: {Currency}\n  EventDescriptor: {EventDescriptor}";
        }
    }
}
