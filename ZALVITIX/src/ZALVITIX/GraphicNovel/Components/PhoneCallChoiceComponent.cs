/*
 * A phone-call choice whose hang-up action chooses the first option of type HangUpOption through
 * the base choice logic.
 */
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.Options;
using UnityEngine;

namespace ZALVITIX.GraphicNovel.Components
{
    public class PhoneCallChoiceComponent : BaseChoiceComponent, IHangerUpper
    {
        public PhoneCallChoiceComponent(string id, IEnumerable<IOption> options, IPremiumOptionChecker premiumOptionChecker = null)
            : base(id, options, premiumOptionChecker)
        {
        }

        public IOption HangUpOption { 
            get
            {
                return Options.FirstOrDefault( o => (o is HangUpOption) );
            }
        }

        public void HangUp()
        {
            // HangUpOption is looked up afresh on each call, so the first matching option in
            // Options order is chosen.
            Choose( HangUpOption );
        }
    }
}
