// Stand-in add-on tool served (compiled under each tool's exe name) by stubs/UpdateServer/sunucu.py.
// When run it appends the time to "<its exe>.calisti" beside itself and exits.
class Arac
{
    static void Main()
    {
        System.IO.File.AppendAllText(System.Reflection.Assembly.GetEntryAssembly().Location + ".calisti", System.DateTime.Now + "\n");
    }
}
