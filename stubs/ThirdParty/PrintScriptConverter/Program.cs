// Stand-in for PrintScriptConverter.exe, which DmoConverter runs as "TACT.dmo TACT.prn" in its
// working folder. Nothing in TelleNo tells more of the .dmo format than that it becomes the print
// data TelleNo sends, so the conversion is a plain copy of the print data into the .prn file.
using System.IO;

namespace StandIn
{
    public static class PrintScriptConverter
    {
        public static int Main(string[] args)
        {
            File.Copy(args[0], args[1], true);
            return 0;
        }
    }
}
