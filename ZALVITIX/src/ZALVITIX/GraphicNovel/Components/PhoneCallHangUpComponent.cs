/*
 * Offers a set of options during a phone call and lets the call be ended in code. HangUpOption
 * finds the first option of type HangUpOption, and HangUp chooses it through the base class,
 * passing null if no such option exists.
 */
using System.Collections.Generic;
using System.Linq;
using ZALVITIX.Core;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.Options;

namespace ZALVITIX.GraphicNovel.Components
{
    public class PhoneCallHangUpComponent : BaseChoiceComponent, IHangerUpper
    {
        public PhoneCallHangUpComponent(string id, IEnumerable<IOption> options, IPremiumOptionChecker premiumOptionChecker = null) : base(id, options, premiumOptionChecker) { }

        #region IHangerUpper

        public IOption HangUpOption
        {
            get { return Options.FirstOrDefault((o) => o is HangUpOption); }
        }

        public void HangUp()
        {
            this.Choose(this.HangUpOption);
        }

        #endregion
    }
}
