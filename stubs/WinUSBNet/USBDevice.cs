// STAND-IN for MadWizard.WinUSBNet, the WinUSB library, and for the USB-attached controller behind
// it, neither of which can be had here. The attached controllers are the files in the folder
// SimulatedUSB beside the program: a file's name (without extension) is the controller's USB
// serial number and its bytes are the controller's memory. The vendor request 0xFE carries a
// big-endian address and length; the next read of the bulk-in pipe answers those bytes of memory.
using System;
using System.IO;
using System.Linq;

namespace MadWizard.WinUSBNet
{
    public class USBException : Exception
    {
        public USBException(string message) : base(message) { }
    }

    public class USBDeviceInfo
    {
        public string DevicePath { get; set; }
    }

    public class USBDeviceDescriptor
    {
        public string SerialNumber { get; internal set; }
    }

    public class USBInterface
    {
        public USBPipe InPipe { get; internal set; }
    }

    public class USBPipe
    {
        private readonly USBDevice _device;

        internal USBPipe(USBDevice device)
        {
            _device = device;
        }

        /// <summary>Answers the range asked for by the last dump request, at most buffer.Length bytes.</summary>
        public int Read(byte[] buffer)
        {
            return _device.ReadRequested(buffer);
        }
    }

    public class USBDevice : IDisposable
    {
        private const byte VendorOut = 0x40;
        private const byte DumpRequest = 0xFE;
        private byte[] _memory;
        private long _address;
        private int _remaining;

        public USBDeviceDescriptor Descriptor { get; }
        public USBInterface[] Interfaces { get; }

        /// <summary>The controllers attached under the device-interface GUID; the simulated bus has one set.</summary>
        public static USBDeviceInfo[] GetDevices(Guid guid)
        {
            var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SimulatedUSB");
            if (!Directory.Exists(folder))
            {
                return new USBDeviceInfo[0];
            }
            return Directory.GetFiles(folder).OrderBy(f => f).Select(f => new USBDeviceInfo { DevicePath = f }).ToArray();
        }

        public USBDevice(USBDeviceInfo info)
        {
            if (!File.Exists(info.DevicePath))
            {
                throw new USBException("Device not attached: " + info.DevicePath);
            }
            _memory = File.ReadAllBytes(info.DevicePath);
            Descriptor = new USBDeviceDescriptor { SerialNumber = Path.GetFileNameWithoutExtension(info.DevicePath) };
            Interfaces = new[] { new USBInterface { InPipe = new USBPipe(this) } };
        }

        public void ControlTransfer(byte requestType, byte request, int value, int index, byte[] buffer, int length)
        {
            if (_memory == null)
            {
                throw new USBException("Device closed.");
            }
            if (requestType != VendorOut || request != DumpRequest || length != 8)
            {
                throw new USBException("Request stalled.");
            }
            long address = ReadBigEndian(buffer, 0);
            long size = ReadBigEndian(buffer, 4);
            if (address + size > _memory.Length)
            {
                throw new USBException("Request stalled: range outside the controller's memory.");
            }
            _address = address;
            _remaining = (int)size;
        }

        internal int ReadRequested(byte[] buffer)
        {
            if (_memory == null || _remaining == 0)
            {
                throw new USBException("Pipe read timed out.");
            }
            int count = Math.Min(buffer.Length, _remaining);
            Array.Copy(_memory, _address, buffer, 0, count);
            _address += count;
            _remaining -= count;
            return count;
        }

        private static long ReadBigEndian(byte[] buffer, int offset)
        {
            return (long)buffer[offset] << 24 | (long)buffer[offset + 1] << 16 | (long)buffer[offset + 2] << 8 | buffer[offset + 3];
        }

        public void Dispose()
        {
            _memory = null;
        }
    }
}
