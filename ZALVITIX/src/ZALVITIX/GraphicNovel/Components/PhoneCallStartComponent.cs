/*
 * Offers the choice of answering or declining an incoming call. PickUpOption and HangUpOption each
 * return the first option of the matching type, or null if none is present. HangUp chooses the
 * hang-up option through the base class's Choose, so a caller can decline without the player
 * picking.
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
    public class PhoneCallStartComponent : BaseChoiceComponent, IHangerUpper
    {
        public PhoneCallStartComponent(string id, IEnumerable<IOption> options, IPremiumOptionChecker premiumOptionChecker = null) : base(id, options, premiumOptionChecker) { }

        #region Public Methods

        public IOption PickUpOption
        {
            get { return Options.FirstOrDefault((o) => o is PickUpOption); }
        }

        #endregion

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
