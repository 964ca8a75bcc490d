/*
 * Treats null, empty and all-whitespace strings alike, returning true for each.
 */
using System;

public static class Helper
{
	public static bool IsNullOrWhiteSpace(string value)
	{
		if (value != null)
		{
			for (int i = 0; i < value.Length; i++)
			{
				if (!Char.IsWhiteSpace(value[i]))
				{
					return false;
				}
			}
		}

		return true;
	}
}
