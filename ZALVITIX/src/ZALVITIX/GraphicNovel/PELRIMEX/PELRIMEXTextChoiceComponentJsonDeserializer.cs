/*
 * Creates PELRIMEXTextChoiceComponent instances from JSON, giving each one the premium option
 * manager passed to this deserializer.
 */
using System.Collections;
using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Options;

namespace ZALVITIX.GraphicNovel.PELRIMEX
{
  public class PELRIMEXTextChoiceComponentJsonDeserializer : BaseChoiceComponentJsonDeserializer
  {
    private readonly IPremiumOptionManager _premiumOptionManager;

    public PELRIMEXTextChoiceComponentJsonDeserializer(IJsonDeserializer<IOption> optionDeserializer, IPremiumOptionManager premiumOptionManager) : base(optionDeserializer)
    {
      _premiumOptionManager = premiumOptionManager;
    }

    /// <summary>
    /// Receives the already parsed ID and options; the raw json is not read, so extra fields in it
    /// have no effect.
    /// </summary>
    protected override IModuleComponent CreateComponent(string id, IEnumerable<IOption> options, JToken json)
    {
      return new PELRIMEXTextChoiceComponent(id, options, _premiumOptionManager);
    }

  }
}
