/*
 * Keeps the screen records in t_screen_info: searching, reading one screen, adding, updating and
 * deleting. Insert makes each new screen number by reading today's highest number and adding one,
 * then inserts the row. Delete removes a screen's advertising rows and then the screen itself in
 * one transaction call. Searching and reading one screen share the sp_screen_info procedure, told
 * apart by the parameter given.
 */
namespace JALVINO.Screen.DAL
{
    using JALVINO.Screen.Model;
    using JALVINO.Tool.DB;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;

    public class ScreenInfoDAL
    {
        private SqlHelper _helper;

        public ScreenInfoDAL()
        {
            if (_helper == null)
            {
                _helper = new SqlHelper(Config.Current.ConnectionString);
            }
        }

        /// <summary>
        /// In a SQL Server LIKE pattern, [_] and [%] match the characters themselves, so
        /// underscores or percent signs typed in a search are not read as wildcards; a null
        /// searchkey throws before the query runs.
        /// </summary>
        public DataTable GetScreens(string searchkey)
        {
            return _helper.ExcutePocedure("sp_screen_info",
                new List<SqlParameter>() 
                { 
                    new SqlParameter("@SearchKey",searchkey.Replace("_", "[_]").Replace("%", "[%]"))
                }).Tables[0];
        }

        /// <summary>
        /// Screen numbers are the six-digit yyMMdd date followed by a three-digit daily count, and
        /// the number found here is written back into model.ScreenNo.
        /// </summary>
        public void Insert(ScreenInfoModel model)
        {
            string screenNo = string.Empty;
            // The date prefix is put straight into the SQL text; it holds digits only, since it
            // comes from DateTime formatting.
            string strSql = string.Format("select max(ScreenNo) from t_screen_info where ScreenNo like '{0}%'", DateTime.Now.ToString("yyMMdd"));
            var val = _helper.ExcuteForSingle(strSql, null);
            // An empty result string means no screen yet carries today's prefix, so the count
            // starts at 001.
            if (string.IsNullOrEmpty(val.ToString()))
            {
                screenNo = DateTime.Now.ToString("yyMMdd") + "001";
            }
            else
            {
                // Substring(6) drops the date and keeps the count: if today's highest ends in
                // "007", that gives 7, plus one is 8, formatted "008". Past 999 the format gives
                // four digits.
                screenNo = DateTime.Now.ToString("yyMMdd") + (Convert.ToInt32(val.ToString().Substring(6)) + 1).ToString("000");
            }
            model.ScreenNo = screenNo;
            strSql = @"INSERT INTO t_screen_info(ScreenNo,ScreenName,BranchNo,Type,TemplateType,CreateTime,LastOperate,State,Url)VALUES
                    (@ScreenNo,@ScreenName,@BranchNo,@Type,@TemplateType,@CreateTime,@LastOperate,@State,@Url)";

            _helper.Excute(strSql,
                          new SqlParameter("@ScreenNo", model.ScreenNo),
                          new SqlParameter("@ScreenName", model.ScreenName),
                          new SqlParameter("@BranchNo", model.BranchNo),
                          new SqlParameter("@Type", model.Type),
                          new SqlParameter("@TemplateType", model.TemplateType),
                          new SqlParameter("@CreateTime", DateTime.Now),
                          new SqlParameter("@LastOperate", DateTime.Now),
                          new SqlParameter("@State", model.State),
                          new SqlParameter("@Url", model.Url));
        }

        /// <summary>
        /// Only name, template type, URL and LastOperate change; branch, type and state are not
        /// touched, and the row is found by model.ScreenNo.
        /// </summary>
        public void Modify(ScreenInfoModel model)
        {
            string strSql = @"UPDATE t_screen_info SET ScreenName = @ScreenName,TemplateType = @TemplateType,LastOperate = @LastOperate,Url = @Url WHERE ScreenNo = @ScreenNo";

            _helper.Excute(strSql,
                          new SqlParameter("@ScreenNo", model.ScreenNo),
                          new SqlParameter("@ScreenName", model.ScreenName),
                          new SqlParameter("@TemplateType", model.TemplateType),
                          new SqlParameter("@LastOperate", DateTime.Now),
                          new SqlParameter("@Url", model.Url));
        }

        /// <summary>
        /// The advertising rows are listed first and the screen row second, so that a screen's
        /// advertising entries are removed before the screen is, in one ExcuteByTransaction call.
        /// </summary>
        public void Delete(ScreenInfoModel model)
        {
            List<DataModel> modeldata = new List<DataModel>();

            modeldata.Add(new DataModel()
            {
                SqlString = "DELETE FROM t_screen_advertising_info WHERE ScreenNo = @ScreenNo ",
                Parameters =
                    new SqlParameter[] { new SqlParameter("@ScreenNo", model.ScreenNo)}
            });

            modeldata.Add(new DataModel()
            {
                SqlString = "DELETE FROM t_screen_info WHERE ScreenNo = @ScreenNo ",
                Parameters =
                    new SqlParameter[] { new SqlParameter("@ScreenNo", model.ScreenNo) }
            });

            _helper.ExcuteByTransaction(modeldata);
        }

        public DataSet GetModel(string screenNo)
        {
            return _helper.ExcutePocedure("sp_screen_info",
                new List<SqlParameter>() 
                { 
                    new SqlParameter("@ScreenNo",screenNo)
                });
        }

    }

}
