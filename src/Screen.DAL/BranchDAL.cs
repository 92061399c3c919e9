/*
 * Reads branch data and checks a login, each by calling one stored procedure through a SqlHelper
 * built from the configured connection string.
 */
namespace JALVINO.Screen.DAL
{
    using JALVINO.Screen.Model;
    using JALVINO.Tool.DB;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    public class BranchDAL
    {
        /// <summary>
        /// Built once per instance in the constructor, so every call on one BranchDAL uses the same
        /// connection string.
        /// </summary>
        private SqlHelper _helper;

        public BranchDAL()
        {
            if (_helper == null)
            {
                _helper = new SqlHelper(Config.Current.ConnectionString);
            }
        }

        public DataSet GetBranchInfos()
        {
            return _helper.ExcutePocedure("sp_screen_branch_info", null);
        }

        public DataSet Login(string username, string password)
        {
            return _helper.ExcutePocedure("sp_screen_login",
                new List<SqlParameter>() 
                { 
                    new SqlParameter("@operid",username),
                    new SqlParameter("@password",password)
                });
        }

    }
}
