/*
 * Manages the list of dishes kept in t_screen_dish_out and reads the dish data used to pick them.
 * The sp_screen_dish procedure serves two uses chosen by @type: 0 returns one page of dishes
 * filtered by series and type, and 1 returns the chosen dishes. Series and type lists feed those
 * filters. Saving and deleting build one statement per dish and hand the list to
 * ExcuteByTransaction in a single call.
 */
namespace JALVINO.Screen.DAL
{
    using JALVINO.Screen.Model;
    using JALVINO.Tool.DB;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;

    public class ScreenDishOutDAL
    {

        private SqlHelper _helper;

        public ScreenDishOutDAL()
        {
            if (_helper == null)
            {
                _helper = new SqlHelper(Config.Current.ConnectionString);
            }
        }

        public DataSet GetDishs(string seriesNo, string typeNo, int pageIndex, int pageSize)
        {
            return _helper.ExcutePocedure("sp_screen_dish",
                 new List<SqlParameter>() 
                { 
                    new SqlParameter("@type",SqlDbType.Int){ Value = 0},
                    new SqlParameter("@seriesNo",seriesNo),
                    new SqlParameter("@typeNo",typeNo),
                    new SqlParameter("@pageIndex",pageIndex),
                    new SqlParameter("@pageSize",pageSize)
                });
        }

        public DataSet GetDishsOut()
        {
            // Here the literal 1 does not convert to an enum, so the (name, object) constructor is
            // chosen and 1 is sent as the value.
            return _helper.ExcutePocedure("sp_screen_dish",
                 new List<SqlParameter>() 
                { 
                    new SqlParameter("@type",1)
                });
        }

        public DataTable GetDishSeries()
        {
            return _helper.ExcutePocedure("sp_screen_dish_series", null).Tables[0];
        }

        public DataTable GetDishType(string seriesno)
        {
            return _helper.ExcutePocedure("sp_screen_dish_type",
                new List<SqlParameter>() 
                { 
                    new SqlParameter("@seriesno",seriesno)
                }).Tables[0];
        }

        /// <summary>
        /// An empty list gives an empty batch; each dish adds one INSERT keyed by dish number and
        /// spec.
        /// </summary>
        public void SaveDishOut(List<DishSpecial> dishs)
        {
            List<DataModel> models = new List<DataModel>();
            foreach (var item in dishs)
            {
                models.Add(new DataModel()
                {
                    SqlString = @"INSERT INTO [t_screen_dish_out] ([ch_dishno],[vch_spec])VALUES(@DishNo,@Spec)",
                    Parameters =
                        new SqlParameter[] {
                            new SqlParameter("@DishNo",item.ch_dishno),
                            new SqlParameter("@Spec",string.IsNullOrEmpty(item.vch_spec)? string.Empty:item.vch_spec)}
                });
            }

            _helper.ExcuteByTransaction(models);
        }

        /// <summary>
        /// Deletes match on dish number and spec together, so one dish with two specs loses only
        /// the listed pair.
        /// </summary>
        public void DelDishOut(List<DishSpecial> dishs)
        {
            List<DataModel> models = new List<DataModel>();
            foreach (var item in dishs)
            {
                models.Add(new DataModel()
                {
                    SqlString = @"DELETE FROM [t_screen_dish_out] WHERE [ch_dishno] = @DishNo and [vch_spec] = @Spec",
                    Parameters =
                        new SqlParameter[] {
                            new SqlParameter("@DishNo",item.ch_dishno),
                            new SqlParameter("@Spec",item.vch_spec ?? string.Empty)}
                });
            }
            _helper.ExcuteByTransaction(models);
        }

    }
}
