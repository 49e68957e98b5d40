/*
 * Replaces any negative Version component with 0, so Version(1, 2), whose Build and Revision are
 * -1, becomes 1.2.0.0.
 */
using System;

[MarkerAttribute]
public static class VersionNormalizer
{
	[MarkerAttribute]
	public static Version NormalizeVersion(Version version)
	{
		if (version.Major >= 0 && version.Minor >= 0 && version.Revision >= 0 && version.Build >= 0)
		{
			return version;
		}
		int major = Math.Max(0, version.Major);
		int minor = Math.Max(0, version.Minor);
		int revision = Math.Max(0, version.Revision);
		int build = Math.Max(0, version.Build);
		// The constructor order is major, minor, build, revision, so build is passed before
		// revision.
		return new Version(major, minor, build, revision);
	}
}
