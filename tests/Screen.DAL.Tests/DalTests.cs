namespace JALVINO.Screen.DAL.Tests;

using JALVINO.Screen.Model;
using JALVINO.Tool.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

public class DalTests
{
    static DalTests()
    {
        var port = SqlServerStub.Server.Start(0, "pos.sql", "screen.sql", "data.sql");
        Config.Current.ConnectionString = "Data Source=127.0.0.1," + port + ";User ID=sa;Password=any";
    }

    private static string[] Column(DataSet data, string column) => Column(data.Tables[0], column);

    private static string[] Column(DataTable table, string column) => table.Rows.Cast<DataRow>().Select(row => row[column].ToString()).ToArray();

    private static ScreenInfoModel Screen(string name, string branchNo)
    {
        var model = new ScreenInfoModel { ScreenName = name, BranchNo = branchNo, Url = "http://screen" };
        new ScreenInfoDAL().Insert(model);
        return model;
    }

    private static List<DishSpecial> Dishes(params string[] numbers) => numbers.Select(n => new DishSpecial { ch_dishno = n, vch_spec = "" }).ToList();

    [Fact]
    public void LoginNeedsTheRightPasswordAndBranchesAreListed()
    {
        var dal = new BranchDAL();
        Assert.Equal(new[] { "Admin" }, Column(dal.Login("admin", "123"), "vch_operator"));
        Assert.Empty(dal.Login("admin", "124").Tables[0].Rows);
        Assert.Equal(new[] { "East", "West" }, Column(dal.GetBranchInfos(), "vch_branchname"));
    }

    [Fact]
    public void ParametersAreStoredAndTheScreensAreNotRegistered()
    {
        var dal = new ParameterDAL();
        dal.InitializeDate("2026-12-01 10:00");
        Assert.Equal("2026-12-01 10:00", dal.GetParameter("initialize_date"));
        Assert.Equal("", dal.GetParameter("no_such_parameter"));
        Assert.False(dal.CheckScreenRegister());
        Assert.Empty(dal.GetRegisterInfo().Tables[0].Rows);
    }

    [Fact]
    public void ScreensAreNumberedByDayFoundChangedAndDeletedWithTheirAdvertising()
    {
        var dal = new ScreenInfoDAL();
        foreach (var screenNo in Column(dal.GetScreens(""), "ScreenNo"))
            dal.Delete(new ScreenInfoModel { ScreenNo = screenNo });
        var today = DateTime.Now.ToString("yyMMdd");
        var screen = Screen("Bar_1", "B01");
        Assert.Equal(today + "002", Screen("Barx1", "B01").ScreenNo);
        Assert.Equal(today + "001", screen.ScreenNo);
        Assert.Equal(new[] { "Bar_1" }, Column(dal.GetScreens("r_1"), "ScreenName"));
        Assert.Contains("Barx1", Column(dal.GetScreens(""), "ScreenName"));
        screen.ScreenName = "Bar 2";
        screen.TemplateType = 3;
        screen.Url = "http://bar";
        dal.Modify(screen);
        var row = Assert.Single(dal.GetModel(screen.ScreenNo).Tables[0].Rows.Cast<DataRow>());
        Assert.Equal(new object[] { "Bar 2", "3", "http://bar", "East" }, new[] { row["ScreenName"], row["TemplateType"], row["Url"], row["vch_branchname"] });
        new ScreenAdvertisingDAL().InsertAdvertisings(new ScreenAdvertisingModel { ScreenNo = screen.ScreenNo, BranchNo = "B01", FilePath = "a.png" });
        dal.Delete(screen);
        Assert.Empty(dal.GetModel(screen.ScreenNo).Tables[0].Rows);
        Assert.Empty(new ScreenAdvertisingDAL().GetScreenAdvertisings(screen.ScreenNo).Rows);
    }

    [Fact]
    public void AdvertisingIsListedForTheScreenAndItsBranch()
    {
        var dal = new ScreenAdvertisingDAL();
        var screen = Screen("Gate", "B02");
        foreach (var file in new[] { "a.png", "b.png" })
            dal.InsertAdvertisings(new ScreenAdvertisingModel { ScreenNo = screen.ScreenNo, BranchNo = "B02", FilePath = file });
        var advertisings = dal.GetScreenAdvertisings(screen.ScreenNo);
        Assert.Equal(new[] { "a.png", "b.png" }, Column(advertisings, "FilePath"));
        Assert.Equal(new[] { "a.png", "b.png" }, Column(new ScreenDataDAL().GetBranchAdvertising("B02"), "FilePath"));
        dal.DelAdvertisingsById(Convert.ToInt32(advertisings.Rows[0]["FlowId"]));
        Assert.Equal(new[] { "b.png" }, Column(dal.GetScreenAdvertisings(screen.ScreenNo), "FilePath"));
        new ScreenInfoDAL().Delete(screen);
    }

    [Fact]
    public void DishesArePutOutAndTakenBack()
    {
        var dal = new ScreenDishOutDAL();
        Assert.Equal(new[] { "Hot", "Cold" }, Column(dal.GetDishSeries(), "vch_seriesname"));
        Assert.Equal(new[] { "Staple" }, Column(dal.GetDishType("S1"), "vch_typename"));
        Assert.Equal(new[] { "D2" }, Column(dal.GetDishs("S1", "", 2, 1), "ch_dishno"));
        dal.SaveDishOut(Dishes("D1", "D2"));
        Assert.Equal(new[] { "Noodles", "Dumplings" }, Column(dal.GetDishsOut(), "vch_dishname"));
        dal.DelDishOut([new() { ch_dishno = "D1" }, .. Dishes("D2")]);
        Assert.Empty(dal.GetDishsOut().Tables[0].Rows);
    }

    [Fact]
    public void SavingADishThatIsOutAlreadySavesNoneOfTheList()
    {
        var dal = new ScreenDishOutDAL();
        dal.SaveDishOut(Dishes("D1"));
        Assert.Throws<SqlException>(() => dal.SaveDishOut(Dishes("D2", "D1")));
        Assert.Equal(new[] { "D1" }, Column(dal.GetDishsOut(), "ch_dishno"));
        dal.DelDishOut(Dishes("D1"));
    }

    [Fact]
    public void BranchFigures()
    {
        var dal = new ScreenDataDAL();
        new ScreenDishOutDAL().SaveDishOut(Dishes("D3"));
        try
        {
            Assert.Equal(new[] { "East" }, Column(dal.GetBranchName("B01"), "vch_branchname"));
            Assert.Equal(new[] { "Salad" }, Column(dal.GetBranchDishSpecial("B01", 5), "vch_dishname"));
            Assert.Equal(new[] { "Noodles", "Dumplings" }, Column(dal.GetBranchDishSales("B01", 2, 0), "vch_dishname"));
            Assert.Equal(new[] { "Dumplings", "Noodles" }, Column(dal.GetBranchDishSales("B01", 2, 1), "vch_dishname"));
            Assert.Equal(new[] { "30" }, Column(dal.GetBranchSpecialDishSales("B01", 5), "num_amount"));
            Assert.Equal(new[] { "Staple", "Starter" }, Column(dal.GetBranchTypeSales("B01", 5), "vch_typename"));
            Assert.Equal(new[] { "Gold", "Silver" }, Column(dal.GetBranchMemberTypeRecharge("B01", 5), "vch_member_type"));
            Assert.Equal(new[] { "50", "90" }, Column(dal.GetBranchTrend("B01"), "num_amount"));
            Assert.Equal(new object[] { "3", "9", "140" }, dal.GetBranchStatistics("B01").Tables[0].Rows[0].ItemArray);
        }
        finally
        {
            new ScreenDishOutDAL().DelDishOut(Dishes("D3"));
        }
    }

    [Fact]
    public void HeadquartersFigures()
    {
        var dal = new ScreenDataDAL();
        Assert.Equal(new[] { "Jalvino" }, Column(dal.GetHeadQuartersName(), "vch_name"));
        Assert.Equal(new[] { "Noodles", "Salad" }, Column(dal.GetHeadQuartersDishSales(2), "vch_dishname"));
        Assert.Equal(new[] { "East", "West" }, Column(dal.GetHeadQuartersBranchSales(2, 0), "vch_branchname"));
        Assert.Equal(new[] { "West", "East" }, Column(dal.GetHeadQuartersBranchSales(2, 1), "vch_branchname"));
        Assert.Equal(new[] { "Starter", "Staple" }, Column(dal.GetHeadQuartersTypeSales(5), "vch_typename"));
        Assert.Equal(new object[] { "2", "14", "310" }, dal.GetHeadQuartersStatistics().Tables[0].Rows[0].ItemArray);
        Assert.Equal(new[] { "South", "North" }, Column(dal.GetHeadQuartersAreaSales(5), "vch_area"));
        Assert.Equal(new[] { "Silver", "Gold" }, Column(dal.GetHeadQuartersRecharge(5), "vch_member_type"));
        Assert.Equal(new[] { "210", "100" }, Column(dal.GetHeadQuartersTrend(), "num_amount"));
    }

    [Fact]
    public void SystemIsHeadquartersWhereDistributedIsOne()
    {
        var helper = new SqlHelper(Config.Current.ConnectionString);
        Assert.False(new ScreenDataDAL().GetSystemIsHQ());
        helper.Excute("UPDATE cybr_sys_parameter SET vch_value = '1' WHERE vch_parameter = 'distributed'");
        Assert.True(new ScreenDataDAL().GetSystemIsHQ());
        helper.Excute("UPDATE cybr_sys_parameter SET vch_value = '0' WHERE vch_parameter = 'distributed'");
    }
}
