using System;
using System.Collections;
using System.Resources;
using System.Runtime.InteropServices;
using System.Reflection;
using CcVsiInterfaces.Interop;
using CcVsiSearchDefs.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using CcCacheElem = CcVsiInterfaces.Interop.CcCacheElem;
using CcCacheElemList = CcVsiInterfaces.Interop.CcCacheElemList;
using ICcCacheElemList = CcVsiInterfaces.Interop.ICcCacheElemList;


namespace CCToolWindow  {
	/// <summary>
	/// Summary description for CCSearch.
	/// </summary>
	public class CCSearch
	{
		/// <summary>
		/// Bit-flag values so folder scopes can be OR-ed together; the caller's combined value is
		/// passed unchanged to SetAdditionalFolders.
		/// </summary>
		public enum VSI_SEARCH_FOLDERS
		{
			SEARCH_NO_SUBFOLDERS = 0x0001,
			SEARCH_SUBFOLDERS = 0x0002,
			SEARCH_ALL_FOLDERS = 0x0004,
			SEARCH_ALL_VOBS = 0x0008
		}

		/// <summary>
		/// Bit flags for extending a search beyond the current user, view or replica; executeSearch
		/// always uses only SEARCH_OTHER_USERS.
		/// </summary>
		public enum VSI_SEARCH_ADVANCED
		{
			SEARCH_OTHER_USERS = 0x0001,
			SEARCH_OTHER_VIEWS = 0x0002,
			SEARCH_OTHER_REPLICAS = 0x0004
		}
		/// <summary>
		/// Bit flags that may be combined, so a single search can return checked-out, hijacked and
		/// view-private items together.
		/// </summary>
		public enum VSI_SEARCH_TYPE
		{
			SEARCH_CHECKEDOUT = 0x0001,
			SEARCH_HIJACKED = 0x0002,
			SEARCH_VIEW_PRIVATE = 0x0004
		}

		/// <summary>
		/// Returns the path of the root directiory of the ClearCase view containing the path specified to this method. This method also supports UCM view root path. 
		/// </summary>
		/// <param name="searchPath">Must point to an existing path in any of the snapshot views and web views</param>
		/// <returns>Returns the view root path</returns>
		public string getViewRoot(String searchPath) 
		{
			CCServices s = CCServices.GetClearCaseServices;
			IClearCase ccSvc = s.GetClearCaseSvc;
			int pccResult;
			VSI_VIEW_INFO viewInfo = new VSI_VIEW_INFO();

			// Starts empty so a failed lookup or a null root from the service both yield "", which
			// callers test for instead of null.
			String viewRoot = "";

			try
			{
				viewInfo.nRequestKind = (int)VSI_VIEW_INFO_KIND.VSI_VIEWPATH_ROOT;
				ccSvc.GetViewInfo(searchPath, ref viewInfo,out pccResult);
				viewRoot = viewInfo.bstrViewRoot;
				if(viewRoot == null)
				{
					viewRoot = "";
				}
				  
			}
			catch(Exception)
			{
			}

			return viewRoot;
		}

		/// <summary>
		/// This method determines whether the specified path belongs to a ClearCase Non-View object. Non-view objects are not in ClearCase vob (version object base) or View and are non-versioned objects
		/// </summary>
		/// <param name="searchPath">Must be an existing path. </param>
		/// <returns>returns true only if the specified path is a non-view object. Otherwise, this method would return false</returns>
		public bool isNonView(String searchPath) 
		{
			CCServices s = CCServices.GetClearCaseServices;
			IClearCase ccSvc = s.GetClearCaseSvc;
			int pccResult;
			VSI_VIEW_INFO viewInfo = new VSI_VIEW_INFO();

			try
			{
				// Uncataloged views and paths outside any view both count as non-view; any
				// exception reports false, so a failed query looks like "inside a view".
				viewInfo.nRequestKind = (int)VSI_VIEW_INFO_KIND.VSI_VIEWINFO_ROOTPATHS;
				ccSvc.GetViewInfo(searchPath, ref viewInfo,out pccResult);
				if (viewInfo.eViewType == VSI_VIEW_TYPE.VSI_VIEW_TYPE_UNCATALOGED 
					|| viewInfo.eViewType == VSI_VIEW_TYPE.VSI_VIEW_TYPE_NONE)
				{
					return true;
				}

				return false;  
			}
			catch(Exception)
			{
			}

			return false;
		}

		/// <summary>
		/// This method determines whether the specified path is inside a ClearCase dynamic view. 
		/// </summary>
		/// <param name="searchPath">Must be an existing path</param>
		/// <returns>Returns true only if the specified path is inside dynamic view. Otherwise, it returns false</returns>
		public bool isInsideDynamicView(String searchPath) 
		{
			CCServices s = CCServices.GetClearCaseServices;
			IClearCase ccSvc = s.GetClearCaseSvc;
			int pccResult;
			VSI_VIEW_INFO viewInfo = new VSI_VIEW_INFO();

			try
			{
				viewInfo.nRequestKind = (int)VSI_VIEW_INFO_KIND.VSI_VIEWINFO_ROOTPATHS;
				ccSvc.GetViewInfo(searchPath, ref viewInfo, out pccResult);
				if (viewInfo.eViewType == VSI_VIEW_TYPE.VSI_VIEW_TYPE_DYNAMIC)
				{
					return true;
				}

				return false;  
			}
			catch(Exception)
			{
			}

			return false;
		}

		/// <summary>
		/// This method determines whether the specified path is inside a ClearCase snapshot view.
		/// </summary>
		/// <param name="searchPath">Must be an existing path</param>
		/// <returns>Returns true only if the specified path is inside snapshot. Otherwise, it returns false</returns>
		public bool isInsideSnaphotView(String searchPath) 
		{
			CCServices s = CCServices.GetClearCaseServices;
			IClearCase ccSvc = s.GetClearCaseSvc;
			int pccResult;
			VSI_VIEW_INFO viewInfo = new VSI_VIEW_INFO();

			try
			{
				viewInfo.nRequestKind = (int)VSI_VIEW_INFO_KIND.VSI_VIEWINFO_ROOTPATHS;
				ccSvc.GetViewInfo(searchPath, ref viewInfo,out pccResult);
				if (viewInfo.eViewType == VSI_VIEW_TYPE.VSI_VIEW_TYPE_SNAPSHOT)
				{
					return true;
				}

				return false;  
			}
			catch(Exception)
			{
			}

			return false;
		}

		/// <summary>
		/// This method determines whether the specified path is inside a ClearCase web view
		/// </summary>
		/// <param name="searchPath">Must be an existing path</param>
		/// <returns>Returns true only if the specified path is inside a web view. Otherwise, it returns false</returns>
		public bool isInsideWANView(String searchPath) 
		{
			CCServices s = CCServices.GetClearCaseServices;
			IClearCase ccSvc = s.GetClearCaseSvc;
			int pccResult;
			VSI_VIEW_INFO viewInfo = new VSI_VIEW_INFO();

			try
			{
				viewInfo.nRequestKind = (int)VSI_VIEW_INFO_KIND.VSI_VIEWINFO_ROOTPATHS;
				ccSvc.GetViewInfo(searchPath, ref viewInfo, out pccResult);
				if (viewInfo.eViewType == VSI_VIEW_TYPE.VSI_VIEW_TYPE_WEB)
				{
					return true;
				}

				return false;  
			}
			catch(Exception)
			{
			}

			return false;
		}
		/// <summary>
		/// This method determines whether the view of the first element in the current search results is a Disconnected View.
		/// </summary>
		/// <returns>Returns true when the first result lies in a disconnected web view. Otherwise, it will return false</returns>
		public bool isWorkingDisconnected() 
		{
			CCServices s = CCServices.GetClearCaseServices;
			ICcCacheElemList ccCacheElemList = s.CacheElemList;

			ICcWebOps ccWebOps = s.GetCTWebOps;
			CcCacheElem ccCacheElem;

			// Position 0 means the list is empty; GetNext advances pos in place.
			uint pos = 0;
			ccCacheElemList.GetHeadPosition(out pos);
			
			if(pos != 0) 
			{
				ccCacheElemList.GetNext(ref pos, out ccCacheElem);
				if(ccCacheElem != null)
				{
					string searchPath = "";
					ccCacheElem.GetPathname(out searchPath);
					// A path outside a web view is never treated as disconnected, so the remote
					// check runs only for web views.
					if(searchPath.Equals("") || (!isInsideWANView(searchPath)))
						return false;
					try
					{
						if(ccWebOps != null)
						{
							bool pbrOn = false;
							string viewRoot = getViewRoot(searchPath);
							
							// Without a view root the query is skipped and false is returned.
							if(!viewRoot.Equals(""))
							{
								ccWebOps.IsWorkingDisconnected(viewRoot, out pbrOn);
							}
							return pbrOn;
						}
					}
					catch (Exception)
					{
					}
				} 
			}
			return false;
		}

		/// <summary>
		/// Returns true whenever the path lies in a web, dynamic or snapshot view, even when no
		/// search service is available and no search runs; other view kinds return false. Any
		/// exception also returns false, after the old results have already been cleared.
		/// </summary>
		public bool executeSearch(String searchPath, int searchType, int folderOptions,int advancedOptions) 
		{

			CCServices s = CCServices.GetClearCaseServices;
			IClearCase ccSvc = s.GetClearCaseSvc;
			CcCacheElemList ccCacheElemList = s.CacheElemList;
			CcSearchCriteria searchCriteria = new CcSearchCriteriaClass();

			int pccResult;
			VSI_VIEW_INFO viewInfo = new VSI_VIEW_INFO();

			//Always include the elements of other users too.
			int searchAdvanced = (int)VSI_SEARCH_ADVANCED.SEARCH_OTHER_USERS;

			try
			{
				// remove all the elements from the cache element list
				// before starting a new search.
				if (ccCacheElemList != null)
				{
					ccCacheElemList.RemoveAll();
				}

				// Trimmed before the criteria and the view lookup use it, so both see the same
				// path.
				searchPath = searchPath.Trim();
				
				searchCriteria.SetSearchType(searchType);
				searchCriteria.SetAdvancedOptions(searchAdvanced);
				searchCriteria.SetAdditionalFolders(folderOptions);
				searchCriteria.SetSearchPath(searchPath);

				viewInfo.nRequestKind = (int)VSI_VIEW_INFO_KIND.VSI_VIEWINFO_ROOTPATHS;
				ccSvc.GetViewInfo(searchPath, ref viewInfo, out pccResult);

				// Web views go to the WAN search service; dynamic and snapshot views go to the LAN
				// one.
				if (viewInfo.eViewType == VSI_VIEW_TYPE.VSI_VIEW_TYPE_WEB)
				{
					var ccSearch = s.GetWANSearchService;
					if (ccSearch != null)
					{
						ccSearch.Search(searchCriteria, out var searchResults);

						// The new result list replaces the shared cache, and the view type is
						// stored with it because importToIList later reads ViewType to format
						// states.
						ccCacheElemList = (CcVsiInterfaces.Interop.CcCacheElemList)searchResults;
						s.CacheElemList = ccCacheElemList;
						s.ViewType = viewInfo.eViewType;
					}
					return true;
				}
				else if (viewInfo.eViewType == VSI_VIEW_TYPE.VSI_VIEW_TYPE_DYNAMIC  //dynamic view
					||  viewInfo.eViewType == VSI_VIEW_TYPE.VSI_VIEW_TYPE_SNAPSHOT)  //snapshot view
				{
					var ccSearch = s.GetLANSearchService;
					if (ccSearch != null)
					{
						ccSearch.Search(searchCriteria, out var searchResults);

						ccCacheElemList = (CcVsiInterfaces.Interop.CcCacheElemList)searchResults;
						s.CacheElemList = ccCacheElemList;
						s.ViewType = viewInfo.eViewType;
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			catch(Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Appends one row per cached element to the list, with ten columns in a fixed order: path,
		/// kind, state, activity, view tag, checkout time, predecessor, comment, master replica,
		/// checkout user. Columns that do not apply stay "".
		/// </summary>
		public void importToIList(System.Collections.IList iListResults)
		{

			CCServices s = CCServices.GetClearCaseServices;
			IClearCase ccSvc = s.GetClearCaseSvc;
			CcCacheElem ccCacheElem;


			uint listenerCookie = s.ListenerCookie;
			int numElements;
			uint pos=0;
			ResourceManager rm = new ResourceManager("CCToolWindow.CCListView", Assembly.GetExecutingAssembly());
			String directoryElementKind = rm.GetString("CCS_DIRECTORY_ELEMENT_KIND");
			String fileElementKind = rm.GetString("CCS_FILE_ELMENT_KIND");
			String checkedoutState = rm.GetString("CCS_CHECKEDOUT_STATE");
			String reservedState = rm.GetString("CCS_RESERVED_STATE");
			String unreservedState = rm.GetString("CCS_UNRESERVED_STATE");
			String viewPrivateDirectory = rm.GetString("CCS_VIEWPRIVATE_DIRECTORY");
			String viewPrivateFile = rm.GetString("CCS_VIEWPRIVATE_FILE");
			String viewPrivateState = rm.GetString("CCS_VIEWPRIVATE_STATE");
			String hijackedState = rm.GetString("CCS_HIJACKED_STATE");

			// The count is read once, so the loop makes exactly that many GetNext calls starting
			// from the head.
			s.CacheElemList.GetCount(out numElements);
			s.CacheElemList.GetHeadPosition(out pos);
			
			for(int i = 0; i < numElements; i++)
			{
				bool isCheckedOut = false, isHijacked = false, 
					isUCM = false, isElement = false;
				String  path = "", state = "", activity = "", viewTag = "", dateCheckedOut = "",
					predecessorID = "", comment = "", ownerMasterRepl = "", nameCheckedOut = "";
				String kind;

				s.CacheElemList.GetNext(ref pos, out ccCacheElem);
				
				ccCacheElem.GetPathname(out path);
				int dummy;
				ccCacheElem.IsElement(out isElement, out dummy);
				if (isElement) 
				{
					// A path no longer on disk is listed as a file.
					if (System.IO.Directory.Exists(path))
					{ 
						kind = directoryElementKind; 
					}
					else
					{
						kind = fileElementKind;
					}
				  	
					ccCacheElem.IsCheckedOut(out isCheckedOut, out dummy);

					if(isCheckedOut)
					{
						ccCacheElem.GetCoComment(out comment, out dummy);
						ccCacheElem.GetCoTime(out dateCheckedOut, out dummy);
						ccCacheElem.GetCoUser(out nameCheckedOut, out dummy);
						// Web views do not report reserved or unreserved checkouts, so they show
						// only the bare checked-out state.
						if (s.ViewType == VSI_VIEW_TYPE.VSI_VIEW_TYPE_WEB)
						{
							state = checkedoutState;
						}
						else
						{
							bool isReserved = false;
							ccCacheElem.IsReserved(out isReserved, out dummy);
							if(isReserved)
							{
								// The state is a concatenation, so with resource text "Checked
								// out" and " (reserved)" the column reads "Checked out
								// (reserved)".
								state = checkedoutState + reservedState;
							}
							else
							{
								state = checkedoutState + unreservedState;
							}
						}
					}
					else
					{
						// Hijacked is checked only when the item is not checked out; otherwise
						// state stays "".
						ccCacheElem.IsHijacked(out isHijacked, out dummy);
						if (isHijacked) state = hijackedState;
					}

					ccCacheElem.IsUcmView(out isUCM, out dummy);
					if (isUCM)
					{
						// Get the most useful thing to show in the ActivityName column
						ccCacheElem.GetActivity(out activity, out dummy);
					}

					ccCacheElem.GetPredIdstr(out predecessorID, out dummy);
					ccCacheElem.GetMasterReplica(out ownerMasterRepl, out dummy);
				}
				else
				{
					if( System.IO.Directory.Exists(path) )
					{
						kind = viewPrivateDirectory;
					}
					else
					{
						kind = viewPrivateFile;
					}

					state = viewPrivateState; // "View-Private";
				}
				ccCacheElem.GetViewTag(out viewTag, out dummy);

				ArrayList listItem = new ArrayList(new String[]{
					path, kind, state,  activity, viewTag, dateCheckedOut, 
					predecessorID, comment, ownerMasterRepl, nameCheckedOut});

				iListResults.Add(listItem);

				// Registers the row object with the element under the listener cookie, so later
				// changes to the element can be reported against this row.
				uint pIUnknown = (uint)(int)Marshal.GetIUnknownForObject(listItem);
				ccCacheElem.Watch(listenerCookie, pIUnknown);				

			}

		}
	}
}
