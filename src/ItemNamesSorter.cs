/*
 * Sorts item names by ascending LIMIT_LEVEL, returning the difference of the two levels.
 */
using System.Collections;
using System.Collections.Generic;

public class ItemNamesSorter : IComparer<string>
 {
	public int Compare(string a, string b)
	{
		int levelA = Util.GetItemsAttr(a,ITEMS_ATTR.LIMIT_LEVEL);
		int levelB = Util.GetItemsAttr(b,ITEMS_ATTR.LIMIT_LEVEL);
		return levelA-levelB;
	}
}
