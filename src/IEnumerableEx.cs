/*
 * Extension that sorts items by a string key so that runs of digits inside the key compare by
 * numeric value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System;

public static class IEnumerableEx {
	public static IOrderedEnumerable<T> OrderByAlphaNumeric<T>(this IEnumerable<T> source, Func<T, string> selector) {
		int max = source
			.SelectMany(i => Regex.Matches(selector(i), @"\d+").Cast<Match>().Select(m => (int?)m.Value.Length))
			.Max() ?? 0;
		// Every digit run is zero-padded to the longest run's length, so with max 2, "a2" becomes
		// "a02" and sorts before "a10".
		return source.OrderBy(i => Regex.Replace(selector(i), @"\d+", m => m.Value.PadLeft(max, '0')));
	}
}
