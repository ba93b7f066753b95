using System.Collections.Generic;

namespace DalriZo.Utilities
{
    public static class ByteListExtensions
    {
        /// <summary>
        /// Index of the CR of the first CR LF pair, or -1 when there is none.
        /// </summary>
        public static int FindCRLFFrameEnd(List<byte> bytes)
        {
            for (int i = 0; i < bytes.Count - 1; i++)
            {
                if (bytes[i] == 0x0D && bytes[i + 1] == 0x0A)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
