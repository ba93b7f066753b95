/*
 * Builds the choice lists for a serial or parallel port settings screen. Serial port names come
 * from SerialPort.GetPortNames. Baud rates and data bits are fixed lists. Parity, stop bits and
 * handshake are the names of the matching System.IO.Ports enums. LPT names come from a WMI query
 * of Plug and Play devices. All members are static and share no state, so they can be called in
 * any order.
 */
using System;
using System.Collections.Generic;
using LibUsbDotNet;
using LibUsbDotNet.Main;
using System.Net.NetworkInformation;
using System.Management;
using System.IO.Ports;

namespace DalriZo.Utilities
{
    public static class CommPortSettingsUtility
    {
        public static List<string> GetAvailableComPorts()
        {
            string[] portNames = SerialPort.GetPortNames();
            return new List<string>(portNames);
        }

        public static List<uint> GetBaudRates()
        {
            return new List<uint>() { 9600, 19200, 38400, 57600, 115200 };
        }

        public static List<uint> GetDataBits()
        {
            return new List<uint>() { 7, 8 };
        }

        public static List<string> GetParityOptions()
        {
            var options = new List<string>();
            foreach (var parity in Enum.GetValues(typeof(Parity)))
            {
                options.Add(parity.ToString());
            }
            return options;
        }

        public static List<string> GetStopBitsOptions()
        {
            var options = new List<string>();
            foreach (var stopBits in Enum.GetValues(typeof(StopBits)))
            {
                // Setting SerialPort.StopBits to None throws, so that name is never offered.
                if ((StopBits)stopBits != StopBits.None)
                {
                    options.Add(stopBits.ToString());
                }
            }
            return options;
        }

        public static List<string> GetHandshakeOptions()
        {
            var options = new List<string>();
            foreach (var handshake in Enum.GetValues(typeof(Handshake)))
            {
                options.Add(handshake.ToString());
            }
            return options;
        }

        public static List<string> GetLptPorts()
        {
            string name = string.Empty;
            List<string> lpt = new List<string>();

            using ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("Win32_PnPEntity", "ClassGUID=\"{4D36E978-E325-11CE-BFC1-08002BE10318}\""));
            using ManagementObjectCollection results = searcher.Get();
            foreach (var QueryObj in results)
            {
                // The collection's objects are disposed one by one as they are read, since only
                // Name is needed.
                name = (string)((ManagementObject)QueryObj).Properties["Name"].Value;
                (QueryObj as IDisposable)?.Dispose();
                if (name.ToLower().IndexOf("lpt") != -1)
                {
                    int idx = name.ToLower().IndexOf("lpt");
                    // Keeps "LPT" plus the one character after it; "Printer Port (LPT1)" has "lpt"
                    // at 14, giving "LPT1".
                    name = name.Substring(idx, 4);
                    lpt.Add(name);
                }
            }

            return lpt;
        }
    }
}
