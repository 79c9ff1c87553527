using System.Collections;
using CcVsiInterfaces.Interop;

namespace CCToolWindow
{
	/// <summary>
	/// An operation on the selected rows: the cached elements of the last search whose paths are those of the rows.
	/// </summary>
	public abstract class CCOperation
	{
		protected ICcElementOps ccElementOps;
		protected VSI_VIEW_TYPE viewType;
		protected CcCacheElemList ccCacheElemList = new CcCacheElemListClass();

		/// <summary>
		/// Each selected row is a row as importToIList makes it, with the path first.
		/// </summary>
		public CCOperation(ArrayList selectedItemList)
		{
			CCServices s = CCServices.GetClearCaseServices;
			ccElementOps = s.GetElementOps;
			viewType = s.ViewType;

			ArrayList selectedPaths = new ArrayList();
			foreach (IList item in selectedItemList)
			{
				selectedPaths.Add(item[0]);
			}

			CcCacheElem ccCacheElem;
			uint pos = 0;
			s.CacheElemList.GetHeadPosition(out pos);
			while (pos != 0)
			{
				s.CacheElemList.GetNext(ref pos, out ccCacheElem);
				string path = "";
				ccCacheElem.GetPathname(out path);
				if (selectedPaths.Contains(path))
				{
					ccCacheElemList.AddTail(ccCacheElem);
				}
			}
		}

		public abstract void execute();
	}
}
