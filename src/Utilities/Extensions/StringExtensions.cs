/*
 * Finds every start index of a substring.
 */
using System;
using System.Collections.Generic;

namespace Utilities.Extensions
{
	public static class StringExtensions
	{
		public static List<int> AllIndexesOf(this string str, string value)
		{
			// An empty value would match at every index without moving forward, so it is rejected.
			if (String.IsNullOrEmpty(value))
			{
				throw new ArgumentException("the string to find may not be empty", "value");
			}

			List<int> indexes = new List<int>();
			// Stepping by value.Length skips overlapping matches. For example, "aaaa" searched for
			// "aa" gives [0, 2].
			for (int index = 0; ; index += value.Length)
			{
				index = str.IndexOf(value, index);
				if (index == -1)
				{
					return indexes;
				}

				indexes.Add(index);
			}
		}
	}
}
