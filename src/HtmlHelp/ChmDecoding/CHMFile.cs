using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace HtmlHelp.ChmDecoding
{
	/// <summary>
	/// An open .chm file. Its container and LZX compression are read through chmlib.
	/// </summary>
	public class CHMFile
	{
		#region chmlib
		[StructLayout(LayoutKind.Sequential)]
		private struct ChmUnitInfo
		{
			public ulong start;
			public ulong length;
			public int space;
			public int flags;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 513)]
			public byte[] path;
		}

		private delegate int ChmEnumerator(IntPtr chmFile, ref ChmUnitInfo ui, IntPtr context);

		private const int CHM_ENUMERATE_NORMAL = 1;
		private const int CHM_ENUMERATE_FILES = 8;
		private const int CHM_ENUMERATOR_CONTINUE = 1;
		private const int CHM_RESOLVE_SUCCESS = 0;

		[DllImport("libchm.so.1")]
		private static extern IntPtr chm_open(string filename);

		[DllImport("libchm.so.1")]
		private static extern void chm_close(IntPtr chmFile);

		[DllImport("libchm.so.1")]
		private static extern int chm_resolve_object(IntPtr chmFile, string objPath, ref ChmUnitInfo ui);

		[DllImport("libchm.so.1")]
		private static extern long chm_retrieve_object(IntPtr chmFile, ref ChmUnitInfo ui, byte[] buf, ulong addr, long len);

		[DllImport("libchm.so.1")]
		private static extern int chm_enumerate(IntPtr chmFile, int what, ChmEnumerator e, IntPtr context);
		#endregion

		private static Regex s_UTF8 = new Regex(@"charset\s*=\s*[""']?utf-8", RegexOptions.IgnoreCase);
		private static Regex s_Reference = new Regex(@"<(?:img|link)\b[^>]*?\b(?:src|href)\s*=\s*[""']?([^""'\s>]+)", RegexOptions.IgnoreCase);

		private IntPtr m_Handle;
		private string m_FileName;
		/// <summary>
		/// The paths of the file's normal files, each with a leading "/".
		/// </summary>
		private ArrayList m_Files = new ArrayList();
		private string m_ContentsFile = null;
		private string m_IndexFile = null;
		private bool m_FullTextSearch = false;

		internal CHMFile(string chmFile)
		{
			m_FileName = chmFile;
			m_Handle = chm_open(chmFile);
			if (m_Handle == IntPtr.Zero)
				throw new IOException("Cannot open " + chmFile);

			ChmEnumerator addFile = new ChmEnumerator(AddFile);
			chm_enumerate(m_Handle, CHM_ENUMERATE_NORMAL | CHM_ENUMERATE_FILES, addFile, IntPtr.Zero);
			GC.KeepAlive(addFile);

			// /#SYSTEM: a version, then entries of a code, a length and that many bytes.
			byte[] system = ReadObject("/#SYSTEM");
			for (int i = 4; (system != null) && (i + 4 <= system.Length); )
			{
				int code = BitConverter.ToUInt16(system, i);
				int length = BitConverter.ToUInt16(system, i + 2);
				i += 4;
				if (code == 0)
					m_ContentsFile = FindFile(Encoding.UTF8.GetString(system, i, length).Split('\0')[0]);
				else if (code == 1)
					m_IndexFile = FindFile(Encoding.UTF8.GetString(system, i, length).Split('\0')[0]);
				else if ((code == 4) && (length >= 12))
					m_FullTextSearch = BitConverter.ToInt32(system, i + 8) != 0;
				i += length;
			}

			ChmUnitInfo ui = new ChmUnitInfo();
			m_FullTextSearch = m_FullTextSearch || (chm_resolve_object(m_Handle, "/$FIftiMain", ref ui) == CHM_RESOLVE_SUCCESS);
			foreach (string file in m_Files)
			{
				if ((m_ContentsFile == null) && file.ToLower().EndsWith(".hhc"))
					m_ContentsFile = file;
				if ((m_IndexFile == null) && file.ToLower().EndsWith(".hhk"))
					m_IndexFile = file;
			}
		}

		~CHMFile()
		{
			if (m_Handle != IntPtr.Zero)
				chm_close(m_Handle);
		}

		private int AddFile(IntPtr chmFile, ref ChmUnitInfo ui, IntPtr context)
		{
			m_Files.Add(Encoding.UTF8.GetString(ui.path).Split('\0')[0]);
			return CHM_ENUMERATOR_CONTINUE;
		}

		/// <summary>
		/// The path of the .chm file.
		/// </summary>
		public string CHMFileName
		{
			get { return m_FileName; }
		}

		internal ArrayList Files
		{
			get { return m_Files; }
		}

		/// <summary>
		/// The contents file (.hhc) that /#SYSTEM names, else the first in the file; null when none.
		/// </summary>
		internal string ContentsFile
		{
			get { return m_ContentsFile; }
		}

		/// <summary>
		/// The index file (.hhk) that /#SYSTEM names, else the first in the file; null when none.
		/// </summary>
		internal string IndexFile
		{
			get { return m_IndexFile; }
		}

		internal bool FullTextSearch
		{
			get { return m_FullTextSearch; }
		}

		/// <summary>
		/// "ms-its:", the .chm's path, "::" and the topic's path in it.
		/// </summary>
		internal string TopicUrl(string local)
		{
			return "ms-its:" + m_FileName + "::" + (local.StartsWith("/") ? local : "/" + local);
		}

		/// <summary>
		/// Splits "ms-its:&lt;chm file&gt;::&lt;topic&gt;", with an optional "#anchor"; false for
		/// any other url.
		/// </summary>
		public bool GetCHMParts(string url, ref string chmFile, ref string topic, ref string anchor)
		{
			int separator = url.IndexOf("::");
			if (!url.ToLower().StartsWith("ms-its:") || (separator < 0))
				return false;
			chmFile = url.Substring(7, separator - 7);
			topic = url.Substring(separator + 2);
			anchor = "";
			int hash = topic.IndexOf('#');
			if (hash >= 0)
			{
				anchor = topic.Substring(hash + 1);
				topic = topic.Substring(0, hash);
			}
			return true;
		}

		/// <summary>
		/// The HTML of the page that url names, in the ms-its form or as a path in this file, with
		/// the files that it refers to copied into tempDir and pointed at there. "#" and a message
		/// when url names no topic or the topic is not in the file.
		/// </summary>
		public string GetHTMLAndFiles(string tempDir, string url)
		{
			string chmFile = "";
			string topic = "";
			string anchor = "";
			if (!GetCHMParts(url, ref chmFile, ref topic, ref anchor))
				topic = url.Split('#')[0];
			if (topic == "")
				return "#No topic is named in " + url;
			string page = FindFile(topic);
			if (page == null)
				return "#" + topic + " is not in " + m_FileName;

			Directory.CreateDirectory(tempDir);
			string html = ReadText(page);
			string folder = page.Substring(0, page.LastIndexOf('/') + 1);
			StringBuilder result = new StringBuilder();
			int pos = 0;
			foreach (Match reference in s_Reference.Matches(html))
			{
				Group name = reference.Groups[1];
				string file = FindFile(folder + name.Value);
				if (file == null)
					continue;
				string copy = Path.Combine(tempDir, Path.GetFileName(file));
				File.WriteAllBytes(copy, ReadObject(file));
				result.Append(html, pos, name.Index - pos).Append(copy);
				pos = name.Index + name.Length;
			}
			return result.Append(html, pos, html.Length - pos).ToString();
		}

		/// <summary>
		/// The path in the file that name gives, with "." and ".." taken out; a path that is not
		/// there as given is matched against the end of the file's paths. Null when none fits.
		/// </summary>
		internal string FindFile(string name)
		{
			ArrayList parts = new ArrayList();
			foreach (string part in name.Replace('\\', '/').Split('/'))
			{
				if (part == "..")
				{
					if (parts.Count > 0)
						parts.RemoveAt(parts.Count - 1);
				}
				else if ((part != "") && (part != "."))
					parts.Add(part);
			}
			string path = "/" + String.Join("/", (string[]) parts.ToArray(typeof(string))).ToLower();

			string found = null;
			foreach (string file in m_Files)
			{
				if (file.ToLower() == path)
					return file;
				if ((found == null) && file.ToLower().EndsWith(path))
					found = file;
			}
			return found;
		}

		/// <summary>
		/// The bytes of the object at that path; null when the file has none.
		/// </summary>
		internal byte[] ReadObject(string path)
		{
			ChmUnitInfo ui = new ChmUnitInfo();
			if (chm_resolve_object(m_Handle, path, ref ui) != CHM_RESOLVE_SUCCESS)
				return null;
			byte[] data = new byte[ui.length];
			chm_retrieve_object(m_Handle, ref ui, data, 0, data.Length);
			return data;
		}

		/// <summary>
		/// The text of the page at that path, decoded by its charset: UTF-8 where it says so, else
		/// Windows-1252. "" when the path is null or not in the file.
		/// </summary>
		internal string ReadText(string path)
		{
			byte[] data = (path == null) ? null : ReadObject(path);
			if (data == null)
				return "";
			string text = Encoding.GetEncoding(1252).GetString(data);
			if (s_UTF8.IsMatch(text))
				text = Encoding.UTF8.GetString(data);
			return text;
		}
	}
}
