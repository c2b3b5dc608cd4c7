using System;
using System.Collections.Generic;

/// <summary>
/// The web search's answer: the pictures found.
/// </summary>
[Serializable]
public class JsonObj
{
	public List<SearchResult> searchResultList;

	[Serializable]
	public class SearchResult
	{
		public string imgurl;
	}
}
