// Stand-in for the version-control host's interop assembly CcVsiSearchDefs.Interop, which can't be had here.
// It searches a view made as CcVsiInterfaces.cs tells.
using System;
using System.IO;
using System.Linq;
using CcVsiInterfaces.Interop;

namespace CcVsiSearchDefs.Interop
{
	public interface CcSearchCriteria
	{
		void SetSearchType(int searchType);
		void SetAdvancedOptions(int advancedOptions);
		void SetAdditionalFolders(int folderOptions);
		void SetSearchPath(string searchPath);
	}

	public class CcSearchCriteriaClass : CcSearchCriteria
	{
		internal int searchType, folderOptions;
		internal string searchPath;

		public void SetSearchType(int searchType)
		{
			this.searchType = searchType;
		}

		/// <summary>
		/// The stand-in's views have one user and no replicas, so there is nothing more to search.
		/// </summary>
		public void SetAdvancedOptions(int advancedOptions)
		{
		}

		public void SetAdditionalFolders(int folderOptions)
		{
			this.folderOptions = folderOptions;
		}

		public void SetSearchPath(string searchPath)
		{
			this.searchPath = searchPath;
		}
	}

	public interface ICcSearch
	{
		void Search(CcSearchCriteria criteria, out CcCacheElemList results);
	}

	/// <summary>
	/// Serves as both the LAN and the WAN search service.
	/// </summary>
	public class CcSearchClass : ICcSearch
	{
		public void Search(CcSearchCriteria criteria, out CcCacheElemList results)
		{
			CcSearchCriteriaClass c = (CcSearchCriteriaClass)criteria;
			View view = View.Find(c.searchPath);
			results = new CcCacheElemListClass();
			// SEARCH_ALL_FOLDERS (4) and SEARCH_ALL_VOBS (8) take the whole view, SEARCH_SUBFOLDERS (2) the folder's tree;
			// a file's search takes its folder.
			bool wholeView = (c.folderOptions & 0xC) != 0;
			string folder = Path.GetFullPath(c.searchPath);
			folder = wholeView ? view.Root : Directory.Exists(folder) ? folder : Path.GetDirectoryName(folder);
			add(results, view, folder, wholeView || (c.folderOptions & 2) != 0, c.searchType);
		}

		private static void add(CcCacheElemList results, View view, string folder, bool subfolders, int searchType)
		{
			foreach (string entry in Directory.GetFileSystemEntries(folder).OrderBy(e => e, StringComparer.Ordinal))
			{
				string state = view.StateOf(entry);
				// SEARCH_CHECKEDOUT (1), SEARCH_HIJACKED (2), SEARCH_VIEW_PRIVATE (4); a checked-in element is never found.
				int found = state == null ? 4 : state == "hijacked" ? 2 : state == "" ? 0 : 1;
				if ((searchType & found) != 0 && entry != Path.Combine(view.Root, "view.dat"))
				{
					results.AddTail(new CcCacheElem(view, entry, state));
				}
				if (subfolders && Directory.Exists(entry))
				{
					add(results, view, entry, true, searchType);
				}
			}
		}
	}
}
