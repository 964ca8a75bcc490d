using System;
using System.Diagnostics;
using UnityEngine;

namespace ZALVITIX.Core.Utils
{
    public static class EngineVersion
    {
        /// <summary>
        /// Any failure here falls back to the assembly version, where both strings hold only
        /// major.minor.
        /// </summary>
        static EngineVersion()
        {
            try
            {
                var fileVersion = FileVersionInfo.GetVersionInfo(typeof(EngineVersion).Assembly.Location);

                string fileString = fileVersion.ProductVersion;

                ShortString = fileString;
                FullString = fileString;

                if (!FullString.EndsWith(".0"))
                {
                    ShortString = FullString.Remove(FullString.LastIndexOf('.'));
                }
            }
            catch
            {
                //Sometimes getting the file version is not possible (DLL builds)
                //When this happens, read the version number from the Assembly info (set in PlayerSettings)
                string assemblyVersion = ReadVersionFromAssembly();
                FullString = assemblyVersion;
                ShortString = assemblyVersion;
            }
        }

        private static string ReadVersionFromAssembly()
        {
            try
            {
                string fullName = typeof(EngineVersion).Assembly.FullName;
                //FullName = "ZALVITIX.GamebookEngine, Version=3.1.15.41162, Culture=neutral, PublicKeyToken=null"

                fullName = fullName.Split(',')[1]; //Split by , get ' Version=3.1.15.41162'
                fullName = fullName.Substring(fullName.LastIndexOf('=') + 1); //Remove everything before and including the '=' char. Should now be 3.1.15.41162
                // Any parse failure returns "1.0" instead of throwing out of the static
                // constructor.
                fullName = fullName.Split('.')[0] + "." + fullName.Split('.')[1]; //Only get the major and minor digits

                return fullName;
            }
            catch
            {
                UnityEngine.Debug.LogError("EngineVersion:ReadVersionFromAssembly failed!");
                return "1.0";
            }
        }

        /// <summary>
        /// Returns the full, unmodified build version from the .dll file ("1.5.0.44626")
        /// </summary>
        public static string FullString { get; private set; }

        /// <summary>
        /// Returns the version string with the revision/build number removed because they don't really
        /// map to release version numbers, and anyway the hotfixes will increment the revision number 
        /// ("1.5.0.44626 --> 1.5.0")
        /// </summary>
        public static string ShortString { get; private set; }
    }
}
