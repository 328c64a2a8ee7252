using System;
using System.Collections;
using System.Net;
using System.Text.RegularExpressions;

namespace HtmlHelp
{
	/// <summary>
	/// One &lt;OBJECT type="text/sitemap"&gt; of a contents (.hhc) or index (.hhk) file: its params
	/// in the file's order, and the entries of the &lt;UL&gt; that follows it.
	/// </summary>
	internal class SitemapEntry
	{
		private static Regex s_Tag = new Regex(@"<(/?)(ul|object|param)\b([^>]*)>", RegexOptions.IgnoreCase);
		private static Regex s_Attribute = new Regex(@"\b(name|value|type)\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);

		public ArrayList Names = new ArrayList();
		public ArrayList Values = new ArrayList();
		public ArrayList Children = new ArrayList();

		/// <summary>
		/// The value of the first param of that name, ignoring case; "" when there is none.
		/// </summary>
		public string Param(string name)
		{
			for (int i = 0; i < Names.Count; i++)
				if (String.Compare((string) Names[i], name, true) == 0)
					return (string) Values[i];
			return "";
		}

		/// <summary>
		/// The top-level entries of a sitemap file.
		/// </summary>
		public static ArrayList Read(string html)
		{
			ArrayList top = new ArrayList();
			ArrayList list = top;
			Stack outer = new Stack();
			SitemapEntry entry = null;
			foreach (Match tag in s_Tag.Matches(html))
			{
				string name = tag.Groups[2].Value.ToLower();
				bool end = tag.Groups[1].Value == "/";
				Hashtable attributes = new Hashtable();
				foreach (Match attribute in s_Attribute.Matches(tag.Groups[3].Value))
					attributes[attribute.Groups[1].Value.ToLower()] = WebUtility.HtmlDecode(attribute.Groups[2].Value + attribute.Groups[3].Value + attribute.Groups[4].Value);

				if ((name == "ul") && !end)
				{
					// A nested list holds the children of the entry before it.
					outer.Push(list);
					if (list.Count > 0)
						list = ((SitemapEntry) list[list.Count - 1]).Children;
				}
				else if ((name == "ul") && (outer.Count > 0))
					list = (ArrayList) outer.Pop();
				else if ((name == "object") && !end)
					entry = (String.Compare((string) attributes["type"], "text/sitemap", true) == 0) ? new SitemapEntry() : null;
				else if ((name == "object") && (entry != null))
				{
					list.Add(entry);
					entry = null;
				}
				else if ((name == "param") && (entry != null))
				{
					entry.Names.Add(attributes["name"] == null ? "" : attributes["name"]);
					entry.Values.Add(attributes["value"] == null ? "" : attributes["value"]);
				}
			}
			return top;
		}
	}
}
