using System.Linq;
using System.Text;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Byte helpers for building the commands sent to the BOHA! WS printers (and the others).
    /// </summary>
    public class BohaWS
    {
        public BohaWS()
        {
        }

        /// <summary>
        /// ASCII bytes of the text; a trailing '\0' is kept as a zero byte.
        /// </summary>
        public byte[] GetBytes(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        /// <summary>
        /// The arrays joined in the order given.
        /// </summary>
        public byte[] ConcatStrings(params byte[][] parts)
        {
            return parts.SelectMany(part => part).ToArray();
        }
    }
}
