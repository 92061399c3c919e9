/*
 * Lists, adds and removes the advertising file entries tied to a screen in
 * t_screen_advertising_info. Each method runs one parameterized SQL statement through a SqlHelper
 * created from the configured connection string.
 */
namespace JALVINO.Screen.DAL
{
    using JALVINO.Screen.Model;
    using JALVINO.Tool.DB;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Text;

    public class ScreenAdvertisingDAL
    {
        private SqlHelper _helper;

        public ScreenAdvertisingDAL()
        {
            if (_helper == null)
            {
                _helper = new SqlHelper(Config.Current.ConnectionString);
            }
        }

        /// <summary>
        /// Returns every column of the advertising rows whose ScreenNo matches; a screen with none
        /// gives an empty table.
        /// </summary>
        public DataTable GetScreenAdvertisings(string screenNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from t_screen_advertising_info where ScreenNo = @ScreenNo");
            return _helper.FillTable(strSql.ToString(),
                new SqlParameter("@ScreenNo", screenNo));
        }

        /// <summary>
        /// Parameters are bound by name, so the order they are passed in need not follow the column
        /// list of the INSERT.
        /// </summary>
        public void InsertAdvertisings(ScreenAdvertisingModel model)
        {
            var strSql = @"INSERT INTO t_screen_advertising_info (ScreenNo,BranchNo,FilePath)VALUES(@ScreenNo,@BranchNo,@FilePath)";
            _helper.Excute(strSql,
                new SqlParameter("@BranchNo", model.BranchNo),
                new SqlParameter("@ScreenNo", model.ScreenNo),
                new SqlParameter("@FilePath", model.FilePath));
        }

        /// <summary>
        /// Rows are removed by their FlowId, so one call deletes only the entry with that id, and
        /// deleting an id that is not there changes nothing.
        /// </summary>
        public void DelAdvertisingsById(int flowId)
        {
            var strSql = "DELETE t_screen_advertising_info where FlowId = @FlowId";
            _helper.Excute(strSql,
                new SqlParameter("@FlowId", flowId));
        }

    }
}
