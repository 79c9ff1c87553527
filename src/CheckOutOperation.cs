/*
 * Checks out selected items: the list goes to the base operation, and execute passes the inherited
 * view type and element list to Checkout.
 */
using System.Collections;
using CcCacheElem = CcVsiInterfaces.Interop.CcCacheElem;

namespace CCToolWindow
{
	/// <summary>
	/// Summary description for CheckOutOperation.
	/// </summary>
	public class CheckOutOperation : CCOperation
	{
		public CheckOutOperation(ArrayList selectedItemList) : base(selectedItemList)
		{
		}

		public override void execute()
		{	
			ccElementOps.Checkout(viewType, ccCacheElemList, false);
		}

	}
}
