using System;
using DalriZo.Communication;

namespace DalriZo.Common.TelleNo.Communication
{
    public sealed class NetworkPrinterComm : IPrinterComm, IDisposable
    {
        private readonly string _ip;

        public NetworkPrinterComm(string ip)
        {
            _ip = ip;
        }

        public byte[] SendReadCommand(byte[] command)
        {
            // 1) Do the I/O
            var listen = DalriZo.Communication.NetworkComm.NetworkListener(_ip, command, "read", verbose: false);
            // 2) If we got no items (i.e. no status/frame), treat as “no data”
            if (listen.nmbItems <= 0)
                throw new InvalidOperationException("No network response");

            // 3) Otherwise hand that exact array back.
            return listen.RtnItems;
        }

        public bool SendWriteCommand(byte[] command)
        {
            var resp = DalriZo.Communication.NetworkComm.NetworkListener(_ip, command, "write", verbose: false);
            // A write counts as successful only when some response came back.
            return resp.nmbItems > 0;
        }

        public bool ReadResponseData()
        {
            // same as above—already done in SendWrite/Read
            return true;
        }

        public void Dispose()
        {
            // nothing to clean up
        }
    }
}
