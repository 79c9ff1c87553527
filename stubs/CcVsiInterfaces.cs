// Stand-in for the version-control host's interop assembly CcVsiInterfaces.Interop, which can't be had here.
// A view is a folder that holds view.dat: its kind on the first line (dynamic, snapshot, web or uncataloged, a web
// view maybe followed by "disconnected"), then a line an element: its path from the view's folder, '/' between
// names, and maybe one word: reserved, unreserved or hijacked. Every other file or folder in the view is view-private.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CcVsiInterfaces.Interop
{
	public enum VSI_VIEW_TYPE
	{
		VSI_VIEW_TYPE_NONE,
		VSI_VIEW_TYPE_UNCATALOGED,
		VSI_VIEW_TYPE_DYNAMIC,
		VSI_VIEW_TYPE_SNAPSHOT,
		VSI_VIEW_TYPE_WEB
	}

	public enum VSI_VIEW_INFO_KIND
	{
		VSI_VIEWPATH_ROOT = 1,
		VSI_VIEWINFO_ROOTPATHS = 2
	}

	public struct VSI_VIEW_INFO
	{
		public int nRequestKind;
		public string bstrViewRoot;
		public VSI_VIEW_TYPE eViewType;
	}

	/// <summary>
	/// A view's folder and the lines of its view.dat.
	/// </summary>
	internal class View
	{
		private static readonly string[] kinds = { "uncataloged", "dynamic", "snapshot", "web" };
		private static readonly string[] states = { "reserved", "unreserved", "hijacked" };
		internal readonly string Root;
		private readonly string[] lines;

		private View(string root)
		{
			Root = root;
			lines = File.ReadAllLines(Path.Combine(root, "view.dat")).Select(l => l.Trim()).ToArray();
		}

		/// <summary>
		/// The nearest view at or above the path, or null outside any view.
		/// </summary>
		internal static View Find(string path)
		{
			for (string dir = Path.GetFullPath(path); dir != null; dir = Path.GetDirectoryName(dir))
			{
				string file = Path.Combine(dir, "view.dat");
				if (File.Exists(file))
				{
					return new View(Path.GetDirectoryName(file));
				}
			}
			return null;
		}

		internal VSI_VIEW_TYPE Type
		{
			get { return (VSI_VIEW_TYPE)(Array.IndexOf(kinds, lines[0].Split(' ')[0]) + 1); }
		}

		internal bool Disconnected
		{
			get { return lines[0].Split(' ').Contains("disconnected"); }
		}

		/// <summary>
		/// The element line's path: the line less its state word.
		/// </summary>
		private static string pathOf(string line)
		{
			int space = line.LastIndexOf(' ');
			return space > 0 && states.Contains(line.Substring(space + 1)) ? line.Substring(0, space) : line;
		}

		private int indexOf(string path)
		{
			string relative = path.Substring(Root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
			for (int i = 1; i < lines.Length; i++)
			{
				if (pathOf(lines[i]) == relative)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The state word of the element at the path, "" when it is checked in, or null when it is view-private.
		/// </summary>
		internal string StateOf(string path)
		{
			int i = indexOf(path);
			return i < 0 ? null : lines[i].Substring(pathOf(lines[i]).Length).Trim();
		}

		internal void SetState(string path, string state)
		{
			int i = indexOf(path);
			lines[i] = pathOf(lines[i]) + (state == "" ? "" : " " + state);
			File.WriteAllLines(Path.Combine(Root, "view.dat"), lines);
		}
	}

	/// <summary>
	/// One item that a search found: an element, or a view-private file or folder (state null).
	/// </summary>
	public class CcCacheElem
	{
		internal readonly View view;
		internal readonly string path;
		internal string state;
		private uint listenerCookie, listenerRow;

		internal CcCacheElem(View view, string path, string state)
		{
			this.view = view;
			this.path = path;
			this.state = state;
		}

		public void GetPathname(out string pathname)
		{
			pathname = path;
		}

		public void IsElement(out bool isElement, out int result)
		{
			isElement = state != null;
			result = 0;
		}

		public void IsCheckedOut(out bool isCheckedOut, out int result)
		{
			isCheckedOut = state == "reserved" || state == "unreserved";
			result = 0;
		}

		public void IsReserved(out bool isReserved, out int result)
		{
			isReserved = state == "reserved";
			result = 0;
		}

		public void IsHijacked(out bool isHijacked, out int result)
		{
			isHijacked = state == "hijacked";
			result = 0;
		}

		public void GetCoUser(out string user, out int result)
		{
			IsCheckedOut(out bool isCheckedOut, out result);
			user = isCheckedOut ? Environment.UserName : "";
		}

		/// <summary>
		/// The stand-in keeps no history, comments, replicas or UCM activities.
		/// </summary>
		public void GetCoTime(out string time, out int result)
		{
			time = "";
			result = 0;
		}

		public void GetCoComment(out string comment, out int result)
		{
			GetCoTime(out comment, out result);
		}

		public void GetPredIdstr(out string predecessor, out int result)
		{
			GetCoTime(out predecessor, out result);
		}

		public void GetMasterReplica(out string replica, out int result)
		{
			GetCoTime(out replica, out result);
		}

		public void GetActivity(out string activity, out int result)
		{
			GetCoTime(out activity, out result);
		}

		public void IsUcmView(out bool isUcm, out int result)
		{
			isUcm = false;
			result = 0;
		}

		public void GetViewTag(out string viewTag, out int result)
		{
			viewTag = Path.GetFileName(view.Root);
			result = 0;
		}

		/// <summary>
		/// Keeps the listener's registration of a row on the element.
		/// </summary>
		public void Watch(uint cookie, uint row)
		{
			listenerCookie = cookie;
			listenerRow = row;
		}
	}

	public interface ICcCacheElemList
	{
		void GetHeadPosition(out uint pos);
		void GetNext(ref uint pos, out CcCacheElem elem);
		void GetCount(out int count);
		void RemoveAll();
		void AddTail(CcCacheElem elem);
	}

	public interface CcCacheElemList : ICcCacheElemList
	{
	}

	/// <summary>
	/// A position is the element's index plus one; 0 means none.
	/// </summary>
	public class CcCacheElemListClass : CcCacheElemList
	{
		private readonly List<CcCacheElem> elems = new List<CcCacheElem>();

		public void GetHeadPosition(out uint pos)
		{
			pos = elems.Count > 0 ? 1u : 0u;
		}

		public void GetNext(ref uint pos, out CcCacheElem elem)
		{
			elem = elems[(int)pos - 1];
			pos = pos < elems.Count ? pos + 1 : 0;
		}

		public void GetCount(out int count)
		{
			count = elems.Count;
		}

		public void RemoveAll()
		{
			elems.Clear();
		}

		public void AddTail(CcCacheElem elem)
		{
			elems.Add(elem);
		}
	}

	public interface IClearCase
	{
		void GetViewInfo(string path, ref VSI_VIEW_INFO info, out int result);
	}

	public class ClearCaseClass : IClearCase
	{
		public void GetViewInfo(string path, ref VSI_VIEW_INFO info, out int result)
		{
			View view = View.Find(path);
			info.bstrViewRoot = view?.Root;
			info.eViewType = view == null ? VSI_VIEW_TYPE.VSI_VIEW_TYPE_NONE : view.Type;
			result = 0;
		}
	}

	public interface ICcWebOps
	{
		void IsWorkingDisconnected(string viewRoot, out bool on);
	}

	public class CcWebOpsClass : ICcWebOps
	{
		public void IsWorkingDisconnected(string viewRoot, out bool on)
		{
			View view = View.Find(viewRoot);
			on = view != null && view.Disconnected;
		}
	}

	public interface ICcElementOps
	{
		void Checkin(VSI_VIEW_TYPE viewType, CcCacheElemList elems, bool flag);
		void Checkout(VSI_VIEW_TYPE viewType, CcCacheElemList elems, bool flag);
	}

	/// <summary>
	/// Checks elements in, or out reserved, and writes their view's view.dat back; view-private items are left alone.
	/// </summary>
	public class CcElementOpsClass : ICcElementOps
	{
		public void Checkin(VSI_VIEW_TYPE viewType, CcCacheElemList elems, bool flag)
		{
			mark(elems, "");
		}

		public void Checkout(VSI_VIEW_TYPE viewType, CcCacheElemList elems, bool flag)
		{
			mark(elems, "reserved");
		}

		private static void mark(CcCacheElemList elems, string state)
		{
			elems.GetHeadPosition(out uint pos);
			while (pos != 0)
			{
				elems.GetNext(ref pos, out CcCacheElem elem);
				if (elem.state != null)
				{
					elem.state = state;
					elem.view.SetState(elem.path, state);
				}
			}
		}
	}
}
