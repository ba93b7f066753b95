/*
 * Adapts an LptComm to IPrinterComm. Reads and writes both send with the ReadWrite action, and a
 * read hands back a copy of the received bytes.
 */
using System;
using DalriZo.Communication;

namespace DalriZo.Common.TelleNo.Communication
{
    public sealed class LptPrinterComm : IPrinterComm, IDisposable
    {
        private readonly DalriZo.Communication.LptComm _lpt = new DalriZo.Communication.LptComm();

        public byte[] SendReadCommand(byte[] command)
        {
            if (!_lpt.SendLptData(command, DalriZo.Communication.LptComm.Action.ReadWrite))
                throw new InvalidOperationException("LPT read failed");

            // Sizes the result to lptbytesRead, so only the valid prefix of lptReceived is copied
            // out; a failed send has already thrown above.
            var result = new byte[_lpt.lptbytesRead];
            Array.Copy(_lpt.lptReceived, result, result.Length);
            return result;
        }

        public bool SendWriteCommand(byte[] command)
        {
            return _lpt.SendLptData(command, DalriZo.Communication.LptComm.Action.ReadWrite);
        }

        public bool ReadResponseData()
        {
            return true;
        }

        public void Dispose()
        {
        }
    }
}
