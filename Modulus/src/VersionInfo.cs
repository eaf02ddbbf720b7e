/*
 * Holds version and source-control details as compile-time constants and joins them into
 * progressively longer version strings.
 */
using System;

public class VersionInfo
{
  public const string MajorVersion        = "3";
  public const string MinorVersion        = "1";
  public const string BuildNumber         = "3";
  public const string RevisionNumber      = "11073";
  public const string RevisionTime        = "2012/08/24 07:08:07";
  public const string SourceURL           = "https://svn.example/svn/repos/Modulus 96/trunk";
  public const Boolean LocalChanges       = false;
  public const Boolean MixedRevisions     = false;
  public const string RevisionRange        = "11076";

  /// <summary>
  /// Each string builds on the one before it: with these values MainVersion is 3.1, BuildVersion
  /// 3.1.3, AssemblyVersion 3.1.3.11073 and DisplayVersion 3.1.3 (Rev 11073).
  /// </summary>
  public const string MainVersion         = MajorVersion + "." + MinorVersion;
  public const string BuildVersion        = MainVersion + "." + BuildNumber;
  public const string AssemblyVersion     = BuildVersion + "." + RevisionNumber;
  public const string DisplayVersion      = BuildVersion + " (Rev " + RevisionNumber + ")";

  public const string Company             = "Valvabex";
  public const string Product             = "Instinct Software";
  public const string Copyright           = "Copyright © 2011, Valvabex";
  public const string Trademark           = "";
}
