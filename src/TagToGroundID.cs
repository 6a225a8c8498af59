/*
 * Turns a ground tag name into a ground ID by converting it to Sonigon's tag integer and remapping
 * that through a fixed table.
 */
using Sonigon;
using UnityEngine;

public class TagToGroundID : MonoBehaviour
{
	/// <summary>
	/// Ids 3 and 4 give 6 and 5, 7 to 9 give 3, 10 and 11 give 2, 13 gives 4; every other value,
	/// including negatives or ids above 13, gives 0.
	/// </summary>
	private static int ConvertTagIdFromNewToOld(int id)
	{
		if (id == 0)
		{
			return 0;
		}
		if (id == 1)
		{
			return 0;
		}
		if (id == 2)
		{
			return 0;
		}
		if (id == 3)
		{
			return 6;
		}
		if (id == 4)
		{
			return 5;
		}
		if (id == 5)
		{
			return 0;
		}
		if (id == 6)
		{
			return 0;
		}
		if (id == 7)
		{
			return 3;
		}
		if (id == 8)
		{
			return 3;
		}
		if (id == 9)
		{
			return 3;
		}
		if (id == 10)
		{
			return 2;
		}
		if (id == 11)
		{
			return 2;
		}
		if (id == 12)
		{
			return 0;
		}
		if (id == 13)
		{
			return 4;
		}
		return 0;
	}

	public static int GetGroundID(string groundTag)
	{
		return ConvertTagIdFromNewToOld(SonigonStaticTagConversion.TagNameToTagInt(groundTag));
	}
}
