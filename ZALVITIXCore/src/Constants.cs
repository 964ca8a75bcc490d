/*
 * Shared string constants: configuration file names and a suffix, a suffix for character names,
 * and character layer names.
 */
using UnityEngine;

namespace ZALVITIX.Core
{
    public static class Constants
    {
        public const string ClientConfigFile = "client-config";
        public const string AssetsConfigFile = "assets.data";
        public const string ConfigurationFileSuffix = "-config";

        public const string OffscreenCharacterSuffix = " (o.s.)";

        public static readonly string[] CharacterLayerNames = { "Character", "Game Invisible" };
    }

}
