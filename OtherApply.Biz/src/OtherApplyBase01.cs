/*
 * Passes a year and apply number to OtherApply.DAT.OtherApply01.gettsbDecideDtl, creating a new
 * instance on each call, and returns its DataTable directly.
 */
using System.Data;

namespace OtherApply.Biz
{
	public class OtherApplyBase01
	{
		public DataTable gettsbDecideDtl(int tmptsbYear, int tmptsbApplyNo)
		{
			return new OtherApply.DAT.OtherApply01().gettsbDecideDtl(tmptsbYear, tmptsbApplyNo);
		}
	}
}
