/*
 * Tests CCSearch, the check-in and check-out operations and the shared CCServices together, on
 * views built in fresh temporary folders. Each test makes a view with makeView, searches it
 * through rows, and checks the imported rows by column. The operations take rows from the most
 * recent search and pick their elements by path from the CCServices cache. That cache is static
 * and shared across tests, so each test searches its own view before acting on it.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Xunit;

namespace CCToolWindow
{
	/// <summary>
	/// The jobs, through CCSearch, the operations and the shared CCServices, on views made in a temporary folder.
	/// </summary>
	public class CCToolWindowTests
	{
		/// <summary>
		/// Search-type values are bit flags: allTypes ORs together checked-out, hijacked and
		/// view-private.
		/// </summary>
		private const int checkedOut = (int)CCSearch.VSI_SEARCH_TYPE.SEARCH_CHECKEDOUT,
			allTypes = checkedOut | (int)CCSearch.VSI_SEARCH_TYPE.SEARCH_HIJACKED | (int)CCSearch.VSI_SEARCH_TYPE.SEARCH_VIEW_PRIVATE,
			subfolders = (int)CCSearch.VSI_SEARCH_FOLDERS.SEARCH_SUBFOLDERS;
		private readonly CCSearch ccSearch = new CCSearch();

		/// <summary>
		/// Makes a view: its view.dat holds the lines, and each line's path is made as a file.
		/// </summary>
		private static string makeView(params string[] lines)
		{
			string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(root);
			File.WriteAllLines(Path.Combine(root, "view.dat"), lines);
			foreach (string line in lines.Skip(1))
			{
				// The path is the text before the first space: "a.txt reserved" makes a.txt. A
				// path with a space or a subfolder would not be made here, because no parent
				// folders are created.
				File.WriteAllText(Path.Combine(root, line.Split(' ')[0]), "");
			}
			return root;
		}

		private ArrayList rows(string path, int searchType)
		{
			// Asserting here makes a failed search fail at the search itself, not later as an
			// empty row list. Every search also takes subfolders.
			Assert.True(ccSearch.executeSearch(path, searchType, subfolders, 0));
			return listed();
		}

		private ArrayList listed()
		{
			ArrayList rows = new ArrayList();
			ccSearch.importToIList(rows);
			return rows;
		}

		private static string column(ArrayList rows, int row, int column)
		{
			// Each row is an ArrayList of strings, with the path in column 0.
			return (string)((ArrayList)rows[row])[column];
		}

		[Fact]
		public void SnapshotSearchListsCheckoutsHijackedAndViewPrivateItems()
		{
			string root = makeView("snapshot", "a.txt reserved", "b.txt unreserved", "c.txt hijacked", "d.txt");
			File.WriteAllText(Path.Combine(root, "p.txt"), "");
			Directory.CreateDirectory(Path.Combine(root, "dir"));

			ArrayList found = rows(root, allTypes);

			// Entries come in ordinal name order. d.txt is checked in and view.dat is skipped, so
			// neither is found; dir and p.txt are not in view.dat, so both are view-private.
			Assert.Equal(new[] { "a.txt", "b.txt", "c.txt", "dir", "p.txt" }, found.Cast<ArrayList>().Select(r => Path.GetFileName((string)r[0])));
			Assert.Equal(new[] { "File Element", "Checked out (reserved)", Path.GetFileName(root) }, new[] { column(found, 0, 1), column(found, 0, 2), column(found, 0, 4) });
			Assert.Equal("Checked out (unreserved)", column(found, 1, 2));
			Assert.Equal(new[] { "File Element", "Hijacked", "" }, new[] { column(found, 2, 1), column(found, 2, 2), column(found, 2, 9) });
			Assert.Equal(new[] { "View-Private Directory", "View-Private" }, new[] { column(found, 3, 1), column(found, 3, 2) });
			Assert.Equal("View-Private File", column(found, 4, 1));
		}

		[Fact]
		public void WebViewShowsBareCheckoutAndWhetherItWorksDisconnected()
		{
			// In a web view, an unreserved checkout shows only "Checked out".
			ArrayList found = rows(makeView("web disconnected", "w.txt unreserved"), allTypes);
			Assert.Equal("Checked out", column(found, 0, 2));
			// isWorkingDisconnected takes no path, so this test relies on it following the most
			// recent search's view.
			Assert.True(ccSearch.isWorkingDisconnected());

			rows(makeView("web", "w.txt reserved"), allTypes);
			Assert.False(ccSearch.isWorkingDisconnected());
		}

		[Fact]
		public void ViewRootAndKindOfAPath()
		{
			string snapshot = makeView("snapshot", "a.txt");
			Assert.Equal(snapshot, ccSearch.getViewRoot(Path.Combine(snapshot, "a.txt")));
			Assert.True(ccSearch.isInsideSnaphotView(Path.Combine(snapshot, "a.txt")));
			Assert.False(ccSearch.isNonView(snapshot));

			string dynamic = makeView("dynamic");
			Assert.True(ccSearch.isInsideDynamicView(dynamic));
			Assert.False(ccSearch.isInsideSnaphotView(dynamic));
			Assert.True(ccSearch.isInsideWANView(makeView("web")));
			Assert.True(ccSearch.isNonView(makeView("uncataloged")));

			// The temporary folder above a view holds no view.dat, so it is outside any view.
			string none = Path.GetDirectoryName(snapshot);
			Assert.Equal("", ccSearch.getViewRoot(none));
			Assert.True(ccSearch.isNonView(none));
			Assert.False(ccSearch.isInsideWANView(none));
		}

		[Fact]
		public void CheckOutThenCheckInOfSelectedRows()
		{
			string root = makeView("snapshot", "h.txt hijacked", "o.txt unreserved");
			ArrayList hijacked = rows(root, allTypes);
			// Dropping row 1, o.txt, leaves only h.txt selected.
			hijacked.RemoveAt(1);

			new CheckOutOperation(hijacked).execute();
			ArrayList found = rows(root, allTypes);
			Assert.Equal(new[] { "Checked out (reserved)", "Checked out (unreserved)" }, found.Cast<ArrayList>().Select(r => (string)r[2]));

			found.RemoveAt(1);
			// Checking in h.txt clears its state, so a checked-out search then finds only o.txt.
			new CheckInOperation(found).execute();
			Assert.Equal(new[] { "o.txt" }, rows(root, checkedOut).Cast<ArrayList>().Select(r => Path.GetFileName((string)r[0])));
		}

		[Fact]
		public void SearchOutsideAViewOrOfABlankPathFailsAndLeavesNoResults()
		{
			string root = makeView("dynamic", "a.txt reserved");
			// A successful search comes first, so the empty lists below show that a failed search
			// clears the previous results.
			rows(root, allTypes);

			Assert.False(ccSearch.executeSearch(Path.GetDirectoryName(root), allTypes, subfolders, 0));
			Assert.Empty(listed());

			rows(root, allTypes);
			Assert.False(ccSearch.executeSearch(" ", allTypes, subfolders, 0));
			Assert.Empty(listed());
		}
	}
}
