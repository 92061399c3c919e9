namespace JALVINO.Screen.Model
{
    public class ScreenAdvertisingModel
    {
        public string ScreenNo { get; set; }
        public string BranchNo { get; set; }
        public string FilePath { get; set; }
    }
}
