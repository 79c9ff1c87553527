/*
 * Checks in selected items: the list goes to the base operation, and execute passes the inherited
 * view type and element list to Checkin.
 */
using System.Collections;
using CcVsiInterfaces.Interop;
using CcCacheElem = CcVsiInterfaces.Interop.CcCacheElem;

namespace CCToolWindow
{
	/// <summary>
	/// Summary description for CheckInOperation.
	/// </summary>
	public class CheckInOperation : CCOperation
	{
		public CheckInOperation(ArrayList selectedItemList) : base(selectedItemList)
		{

		}	

		public override void execute()
		{
			ccElementOps.Checkin(viewType, ccCacheElemList, false);
		}
	}
}
