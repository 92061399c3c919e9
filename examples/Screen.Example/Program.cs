using JALVINO.Screen.DAL;
using JALVINO.Screen.Model;
using System;
using System.Data;

Config.Current.ConnectionString = args[0];
var branches = new BranchDAL().GetBranchInfos().Tables[0];
foreach (DataRow row in branches.Rows)
    Console.WriteLine("Branch {0}: {1}", row["ch_branchno"], row["vch_branchname"]);
var screens = new ScreenInfoDAL();
screens.Insert(new ScreenInfoModel { ScreenName = "Lobby", BranchNo = branches.Rows[0]["ch_branchno"].ToString(), Url = "http://lobby" });
foreach (DataRow row in screens.GetScreens("").Rows)
    Console.WriteLine("Screen {0}: {1} at {2}", row["ScreenNo"], row["ScreenName"], row["vch_branchname"]);
foreach (DataRow row in new ScreenDataDAL().GetHeadQuartersDishSales(5).Tables[0].Rows)
    Console.WriteLine("Top dish {0}: {1} sold for {2}", row["vch_dishname"], row["num_num"], row["num_amount"]);
