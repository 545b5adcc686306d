namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// One colour of a colour table: its AX colour value and its marketing name.
    /// </summary>
    public class ColorsType
    {
        public string Color_Value { get; set; } = string.Empty;
        public int ID { get; set; }
        public string Marketing_Color { get; set; } = string.Empty;
        public string Color1 { get; set; } = string.Empty;
        public string Color2 { get; set; } = string.Empty;
    }
}
