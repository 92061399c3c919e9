namespace JALVINO.Screen.Model
{
    public class DishSpecial
    {
        public string ch_dishno { get; set; }
        public string vch_spec { get; set; }
    }
}
