/*
 * Holds the package version numbers and formats them: with 0, 9, 7 and 2, StaticToString gives
 * 0.9.7r2 and FullNumber gives 9000 + 700 + 2 = 9702.
 */
using System;

namespace AmplifyImpostors
{
	[Serializable]
	public class VersionInfo
	{
		public const byte Major = 0;
		public const byte Minor = 9;
		public const byte Release = 7;
		public static byte Revision = 2;

		public static string StaticToString()
		{
			return string.Format( "{0}.{1}.{2}", Major, Minor, Release ) + ( Revision > 0 ? "r" + Revision.ToString() : "" );
		}

		public static int FullNumber
		{
			get { return Major * 10000 + Minor * 1000 + Release * 100 + Revision; }
		}

		public static string FullLabel
		{
			get { return "Version=" + FullNumber.ToString(); }
		}
	}
}
