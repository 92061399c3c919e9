namespace JALVINO.Tool.DB
{
    using System.Data.SqlClient;

    public class DataModel
    {
        public string SqlString { get; set; }
        public SqlParameter[] Parameters { get; set; }
    }
}
