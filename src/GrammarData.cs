/*
 * Grammar tree of main entries, each holding sub entries with plain name lists; main lists
 * sub-level entries on its own. The types are structs, so list elements are copies.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class GrammarData
{
	[Serializable]
    public struct GrammarMainObj
    {
		public string name;
		public List<GrammarSubObj> sub;

    }
	[Serializable]
    public struct GrammarSubObj
    {
		public string name;
		public List<string> sub2;
    }

	public List<GrammarMainObj> grammar;
	public List<GrammarSubObj> main;
}
