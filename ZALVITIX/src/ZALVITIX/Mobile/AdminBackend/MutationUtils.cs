/*
 * Applies a named integer change to a variable passed by reference.
 */
using System;

namespace ZALVITIX.Mobile.AdminBackend
{
    public static class MutationUtils
    {
        /// <summary>
        /// Changes target in place: with target 10 and amount 3, "decrement" gives 7, "increment"
        /// gives 13 and "set" gives 3. Names are matched exactly, so other spellings, other casing
        /// or a null operation throw NotImplementedException.
        /// </summary>
        public static void PerformOperation(ref int target, string operation, int amount)
        {
            switch (operation)
            {
                case "decrement":
                    target -= amount;
                    break;
                case "increment":
                    target += amount;
                    break;
                case "set":
                    target = amount;
                    break;
                default:
                    throw new NotImplementedException(operation);
            }
        }
    }
}
