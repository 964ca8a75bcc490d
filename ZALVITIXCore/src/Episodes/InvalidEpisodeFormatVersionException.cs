/*
 * Signals an episode whose format version is not accepted and carries that version string. Message
 * is built from FormatVersion each time it is read, so no base message is stored.
 */
using System;
namespace ZALVITIX.Core.Episodes
{
  public class InvalidEpisodeFormatVersionException : Exception
  {
    public string FormatVersion { get; private set; }

    public override string Message
    {
      get
      {
        return string.Format("Invalid episode format version: {0}", FormatVersion);
      }
    }

    public InvalidEpisodeFormatVersionException(string formatVersion)
    {
      FormatVersion = formatVersion;
    }
  }
}
