/*
 * Text choice component that adds nothing to its base; selection, premium purchase and UI events
 * all come from there.
 */
using System.Collections;
using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Options;


namespace ZALVITIX.GraphicNovel.PELRIMEX
{
  public class PELRIMEXTextChoiceComponent : PELRIMEXBaseChoiceComponent
  {
    public PELRIMEXTextChoiceComponent(string id, IEnumerable<IOption> options, IPremiumOptionManager premiumOptionManager) : base(id, options, premiumOptionManager)
    {
    }

  }
}
