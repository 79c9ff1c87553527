using CcVsiInterfaces.Interop;
using CcVsiSearchDefs.Interop;

namespace CCToolWindow
{
	/// <summary>
	/// The single instance that creates the version-control host's service objects once and hands them out, and keeps
	/// the results of the last search with the type of their view.
	/// </summary>
	public class CCServices
	{
		private static CCServices services;
		private readonly IClearCase clearCaseSvc = new ClearCaseClass();
		private readonly ICcSearch lanSearchService = new CcSearchClass();
		private readonly ICcSearch wanSearchService = new CcSearchClass();
		private readonly ICcWebOps ctWebOps = new CcWebOpsClass();
		private readonly ICcElementOps elementOps = new CcElementOpsClass();

		public static CCServices GetClearCaseServices
		{
			get
			{
				if (services == null)
				{
					services = new CCServices();
				}
				return services;
			}
		}

		public IClearCase GetClearCaseSvc
		{
			get { return clearCaseSvc; }
		}

		public ICcSearch GetLANSearchService
		{
			get { return lanSearchService; }
		}

		public ICcSearch GetWANSearchService
		{
			get { return wanSearchService; }
		}

		public ICcWebOps GetCTWebOps
		{
			get { return ctWebOps; }
		}

		public ICcElementOps GetElementOps
		{
			get { return elementOps; }
		}

		public CcCacheElemList CacheElemList { get; set; } = new CcCacheElemListClass();

		public VSI_VIEW_TYPE ViewType { get; set; }

		/// <summary>
		/// The cookie under which importToIList registers each row with its element.
		/// </summary>
		public uint ListenerCookie { get; }
	}
}
