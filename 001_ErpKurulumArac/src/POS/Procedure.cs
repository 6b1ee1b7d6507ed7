/*
 * Holds a name with two code strings, CodeStok and CodeTumu, as plain settable properties.
 */
namespace ErpKurulumArac.POS
{
    public class Procedure
    {
        public string name { get; set; }
        public string CodeStok { get; set; }
        public string CodeTumu { get; set; }
    }

}
