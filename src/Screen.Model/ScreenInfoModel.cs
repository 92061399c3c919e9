namespace JALVINO.Screen.Model
{
    public class ScreenInfoModel
    {
        public string ScreenNo { get; set; }
        public string ScreenName { get; set; }
        public string BranchNo { get; set; }
        public int Type { get; set; }
        public int TemplateType { get; set; }
        public int State { get; set; }
        public string Url { get; set; }
    }
}
