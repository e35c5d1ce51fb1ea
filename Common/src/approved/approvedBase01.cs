/*
 * Writes the approval flag, user and current time to decision rows, and deletes decision detail
 * rows, passing key values by position.
 */
using System;
using MyLibrary;

namespace approved.Biz
{
    public class approvedBase01
    {
        public int Update_Decide_tsbPassFlag(int tsbYear, int tsbApplyNo, int tsbDecideNo, string tsbPassFlag, string tsbPassUser)
        {
            // Values go in the order tsbApplyNo, tsbYear, tsbDecideNo, and that order must match
            // the table's key list.
            return tsbDecideT.Service.tsbDecideService.Crud.Update(new { tsbPassFlag, tsbPassUser, tsbPassDTime = DateTime.Now }, tsbApplyNo, tsbYear, tsbDecideNo);
        }

        public int Del_tsbDecideDtl(int tsbYear, int tsbApplyNo)
        {
            // Deletes all detail rows that match the first two keys and returns the count.
            return tsbDecideDtlT.Service.tsbDecideDtlService.Crud.Delete(tsbYear, tsbApplyNo);
        }
    }
}
