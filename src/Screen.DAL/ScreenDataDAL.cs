/*
 * Feeds the display screens with branch and headquarters figures, each method running one stored
 * procedure and returning its DataSet as it comes. Branch methods pass the branch number as
 * @branchno; ranking methods pass a row limit as @topcount, and some add a sort or type switch.
 * GetSystemIsHQ alone reads the result itself, turning one flag value into a bool. Every call goes
 * through one SqlHelper made from the configured connection string when the instance is built.
 */
namespace JALVINO.Screen.DAL
{
    using JALVINO.Screen.Model;
    using JALVINO.Tool.DB;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    public class ScreenDataDAL
    {
        private SqlHelper _helper;

        public ScreenDataDAL()
        {
            if (_helper == null)
            {
                _helper = new SqlHelper(Config.Current.ConnectionString);
            }
        }

        public DataSet GetBranchName(string branchNo)
        {
            return _helper.ExcutePocedure("sp_screen_branch_name",
                new List<SqlParameter>() 
                { 
                    new SqlParameter("@branchno",branchNo) 
                });
        }

        public DataSet GetBranchAdvertising(string branchNo)
        {
            return _helper.ExcutePocedure("sp_screen_branch_advertising",
                new List<SqlParameter>() 
                { 
                    new SqlParameter("@branchno",branchNo) 
                });
        }

        public DataSet GetBranchDishSpecial(string branchNo, int count)
        {
            return _helper.ExcutePocedure("sp_screen_branch_dish_special",
                new List<SqlParameter>(){
                    new SqlParameter("@branchno",branchNo),
                    new SqlParameter("@topcount",count)});
        }

        public DataSet GetBranchDishSales(string branchNo, int count, int sortby)
        {
            return _helper.ExcutePocedure("sp_screen_branch_dish_sales",
                new List<SqlParameter>(){
                    new SqlParameter("@branchno",branchNo),
                    new SqlParameter("@topcount",count),
                    new SqlParameter("@sortby",sortby)});
        }

        public DataSet GetHeadQuartersName()
        {
            return _helper.ExcutePocedure("sp_screen_headquarters_name", null);
        }

        public DataSet GetHeadQuartersDishSales(int count)
        {
            return _helper.ExcutePocedure("sp_screen_headquarters_dish_sales",
                new List<SqlParameter>(){
                    new SqlParameter("@topcount",count)});
        }

        public DataSet GetHeadQuartersBranchSales(int count, int type)
        {
            return _helper.ExcutePocedure("sp_screen_headquarters_branch_sales",
               new List<SqlParameter>(){
                    new SqlParameter("@topcount",count),
                    new SqlParameter("@type",type)});
        }

        public DataSet GetHeadQuartersTypeSales(int count)
        {
            return _helper.ExcutePocedure("sp_screen_headquarters_type_sales",
               new List<SqlParameter>(){
                    new SqlParameter("@topcount",count)});
        }

        /// <summary>
        /// The statistics and trend calls for headquarters take no parameters and pass null as the
        /// list.
        /// </summary>
        public DataSet GetHeadQuartersStatistics()
        {
            return _helper.ExcutePocedure("sp_screen_headquarters_statistics", null);
        }

        public DataSet GetHeadQuartersAreaSales(int count)
        {
            return _helper.ExcutePocedure("sp_screen_headquarters_area_sales",
               new List<SqlParameter>(){
                    new SqlParameter("@topcount",count)});
        }

        public DataSet GetHeadQuartersRecharge(int count)
        {
            return _helper.ExcutePocedure("sp_screen_headquarters_recharge",
                new List<SqlParameter>(){
                    new SqlParameter("@topcount",count)});
        }

        public DataSet GetHeadQuartersTrend()
        {
            return _helper.ExcutePocedure("sp_screen_headquarters_trend_sales", null);
        }

        public DataSet GetBranchSpecialDishSales(string branchNo, int count)
        {
            return _helper.ExcutePocedure("sp_screen_branch_dish_special_sales",
                new List<SqlParameter>(){
                    new SqlParameter("@branchno",branchNo),
                    new SqlParameter("@topcount",count)});
        }

        public DataSet GetBranchTypeSales(string branchNo, int count)
        {
            return _helper.ExcutePocedure("sp_screen_branch_type_sales",
                new List<SqlParameter>(){
                    new SqlParameter("@branchno",branchNo),
                    new SqlParameter("@topcount",count)});
        }

        public DataSet GetBranchMemberTypeRecharge(string branchNo, int count)
        {
            return _helper.ExcutePocedure("sp_screen_branch_recharge",
                new List<SqlParameter>(){
                    new SqlParameter("@branchno",branchNo),
                    new SqlParameter("@topcount",count)});
        }

        /// <summary>
        /// Trend and statistics for a branch are called with the branch number alone and no row
        /// limit.
        /// </summary>
        public DataSet GetBranchTrend(string branchno)
        {
            return _helper.ExcutePocedure("sp_screen_branch_trend_sales",
                new List<SqlParameter>() 
                { 
                    new SqlParameter("@branchno",branchno)
                });
        }

        public DataSet GetBranchStatistics(string branchno)
        {
            return _helper.ExcutePocedure("sp_screen_branch_statistics",
                new List<SqlParameter>() 
                { 
                    new SqlParameter("@branchno",branchno)
                });
        }

        /// <summary>
        /// Gives false unless the procedure returns at least one table with at least one row whose
        /// "vlaue" column reads exactly "1".
        /// </summary>
        public bool GetSystemIsHQ()
        {
            bool ishq = false;
            DataSet ds =  _helper.ExcutePocedure("sp_screen_Distributed", null);
            // Checks the DataSet, its table count and its row count first, so an empty result
            // gives false instead of an exception.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // Only the first row is read; for example a value of "1" gives true, while "0",
                // "true" or an empty value give false.
                if (ds.Tables[0].Rows[0]["vlaue"].ToString() == "1")
                {
                    ishq = true;
                }
            }
            return ishq;
        }
    }
}
