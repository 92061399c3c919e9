namespace JALVINO.Screen.Model
{
    public class Config
    {
        public static Config Current { get; } = new Config();

        public string ConnectionString { get; set; }
    }
}
