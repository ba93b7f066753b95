using System;
using DalriZo.Utilities;
using Xunit;

namespace TelleNo.Tests
{
    public class DockingBoardTests
    {
        private static readonly Guid BoardInterface = new Guid("{88bae032-5a81-49f0-bc3d-a4ff138216d6}");

        [Fact]
        public void FindDeviceFromGuidGivesTheBoardsPath()
        {
            string path = string.Empty;

            Assert.True(new DeviceManagement().FindDeviceFromGuid(BoardInterface, ref path));
            Assert.Contains("vid_0613&pid_9909", path, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void FindDeviceFromGuidFindsNothingForAnotherInterface()
        {
            string path = string.Empty;

            Assert.False(new DeviceManagement().FindDeviceFromGuid(Guid.NewGuid(), ref path));
            Assert.Equal(string.Empty, path);
        }

        [Fact]
        public void StatusPacketComesBackEchoed()
        {
            const byte ReadStatus = 0x82; // MainForm.DataCommands.ReadStatus
            string path = string.Empty;
            new DeviceManagement().FindDeviceFromGuid(BoardInterface, ref path);
            var usb = new WinUsbCommunications();
            var deviceHandle = usb.GetDeviceHandle(path);
            var winUsbHandle = new WinUsbCommunications.SafeWinUsbHandle();
            var deviceInfo = new WinUsbCommunications.DeviceInfo();
            Assert.True(usb.InitializeDevice(deviceHandle, ref winUsbHandle, ref deviceInfo, 2000));

            byte[] packet = { ReadStatus, 0x56, 0x01 };
            byte[] reply = new byte[AppDefaults.DataBufferLength];
            uint written = 0, read = 0;
            bool sent = false, received = false;
            usb.SendDataViaBulkTransfer(winUsbHandle, deviceInfo, (uint)packet.Length, ref packet, ref written, ref sent);
            usb.ReceiveDataViaBulkTransfer(winUsbHandle, deviceInfo, (uint)reply.Length, ref reply, ref read, ref received);
            usb.CloseDeviceHandle(deviceHandle, winUsbHandle);

            Assert.True(sent && received);
            Assert.Equal(new byte[] { ReadStatus, 0x56, 0x01 }, new[] { reply[0], reply[1], reply[2] });
        }
    }
}
