/*
 * Builds a text choice component. CreateComponent receives an id and options that are already
 * IOption objects, and combines them with the premium option checker supplied at construction.
 */
using System.Collections.Generic;
using ZALVITIX.Core.Components;
using ZALVITIX.Core.Data;
using ZALVITIX.Core.IO;
using ZALVITIX.Core.Json.Linq;
using ZALVITIX.Core.Options;
using ZALVITIX.GraphicNovel.Components;

namespace ZALVITIX.Core.IO
{
    public class TextChoiceComponentJsonDeserializer : BaseChoiceComponentJsonDeserializer
    {
        /// <summary>
        /// Every component this deserializer creates gets this same checker instance.
        /// </summary>
        private readonly IPremiumOptionChecker _premiumOptionChecker;

        public TextChoiceComponentJsonDeserializer(
            IJsonDeserializer<IOption> optionDeserializer,
            IPremiumOptionChecker premiumOptionChecker)
            : base(optionDeserializer)
        {
            _premiumOptionChecker = premiumOptionChecker;
        }

        protected override IModuleComponent CreateComponent(string id, IEnumerable<IOption> options, JToken json)
        {
            return new TextChoiceComponent(id, options, _premiumOptionChecker);
        }
    }
}
