/*
 * Reads and writes named settings in the t_screen_parameter table and checks registration state.
 * GetParameter looks up one value by key, and InitializeDate adds the row for the fixed key
 * 'initialize_date'. CheckScreenRegister tests another table, cybr_sys_parameter, for its key,
 * while GetRegisterInfo hands its work to a stored procedure.
 */
namespace JALVINO.Screen.DAL
{
    using JALVINO.Screen.Model;
    using JALVINO.Tool.DB;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Data;

    public class ParameterDAL
    {
        private SqlHelper _helper;

        public ParameterDAL()
        {
            if (_helper == null)
            {
                _helper = new SqlHelper(Config.Current.ConnectionString);
            }
        }

        /// <summary>
        /// A missing row comes back as null and gives an empty string; a NULL column value also
        /// prints as empty through ToString, so callers cannot tell the two apart.
        /// </summary>
        public string GetParameter(string parameterVal)
        {
            var val = _helper.ExcuteForSingle("select vch_value from t_screen_parameter where vch_parameter = @Parameter",
                            new SqlParameter[] { new SqlParameter("@Parameter", parameterVal) });
            if (val != null)
            {
                return val.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Each call inserts a new row under the key 'initialize_date' with a fixed explanation
        /// text; it does not check whether that key already exists.
        /// </summary>
        public void InitializeDate(string value)
        {
            var sqlstr = @" INSERT INTO [t_screen_parameter]
                           ([vch_parameter]
                           ,[vch_value]
                           ,[vch_explain])
                     VALUES
                           ('initialize_date'
                           ,@value
                           ,'首次登陆系统初始化时间') ";
            _helper.Excute(sqlstr,
                new SqlParameter[] { new SqlParameter("@value", value) });
        }

        /// <summary>
        /// Only whether a row exists matters: any returned value gives true, and null gives false.
        /// </summary>
        public bool CheckScreenRegister()
        {
            var val = _helper.ExcuteForSingle(@"select 1 from cybr_sys_parameter where vch_parameter = 'screen_register'", null);
            if (val != null)
            {
                return true;
            }
            return false;
        }

        public DataSet GetRegisterInfo()
        {
            return _helper.ExcutePocedure("sp_screen_register", null);
        }
    }
}
