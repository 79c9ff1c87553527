using System;
using System.Collections;
using CCToolWindow;

namespace Example
{
	/// <summary>
	/// Does the tool window's part: Example &lt;path&gt; [checkin|checkout] lists the checked-out, hijacked and
	/// view-private items of the path's view, and checks them in or out.
	/// </summary>
	class Program
	{
		static CCSearch ccSearch = new CCSearch();

		static int Main(string[] args)
		{
			string path = args[0];
			Console.WriteLine("View root: " + ccSearch.getViewRoot(path));
			Console.WriteLine("Kind of view: " + (ccSearch.isInsideDynamicView(path) ? "dynamic"
				: ccSearch.isInsideSnaphotView(path) ? "snapshot"
				: ccSearch.isInsideWANView(path) ? "web"
				: ccSearch.isNonView(path) ? "non-view" : "other"));

			ArrayList rows = search(path);
			if (rows == null)
			{
				Console.WriteLine(path + " is in no view that can be searched");
				return 1;
			}
			Console.WriteLine("Working disconnected: " + ccSearch.isWorkingDisconnected());

			if (args.Length > 1)
			{
				CCOperation operation = args[1] == "checkin" ? (CCOperation)new CheckInOperation(rows) : new CheckOutOperation(rows);
				operation.execute();
				Console.WriteLine("After " + args[1] + ":");
				search(path);
			}
			return 0;
		}

		/// <summary>
		/// Searches the path's folder and its subfolders, and prints the rows; null when the path can't be searched.
		/// </summary>
		static ArrayList search(string path)
		{
			int searchType = (int)(CCSearch.VSI_SEARCH_TYPE.SEARCH_CHECKEDOUT | CCSearch.VSI_SEARCH_TYPE.SEARCH_HIJACKED
				| CCSearch.VSI_SEARCH_TYPE.SEARCH_VIEW_PRIVATE);
			if (!ccSearch.executeSearch(path, searchType, (int)CCSearch.VSI_SEARCH_FOLDERS.SEARCH_SUBFOLDERS, 0))
			{
				return null;
			}
			ArrayList rows = new ArrayList();
			ccSearch.importToIList(rows);
			foreach (ArrayList row in rows)
			{
				Console.WriteLine(string.Join(" | ", (string[])row.ToArray(typeof(string))));
			}
			return rows;
		}
	}
}
