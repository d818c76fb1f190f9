// STAND-IN for ElveRo.SCommWrapper, the product's wrapper around the controller's communications
// driver, which can't be had here. It simulates one controller: its flags and registers are held
// in memory for the life of the process, the channel settings come from the [GoOnline] section of
// the .5hw file handed to PcdRdChanSetupFromIni, and each read answers what was written before.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ElveRo.SCommWrapper
{
    /// <summary>Channel settings and state of one connection.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct tagPCDOPENDATA
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string szChannel;
        public int nStation;
        public bool bPortOpen;
        public bool bConnected;
    }

    /// <summary>Loader-internal data handed through PcdGoOnline; opaque to its callers.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tagPCDINTERNALDATA
    {
        public uint dwReserved;
    }

    public interface ISComm
    {
        void PcdRdChanSetupFromIni(string iniPath, string section, ref tagPCDOPENDATA data);
        void PcdConnectChannel(ref uint conn, ref tagPCDOPENDATA data, int flags, IntPtr hwnd);
        void PcdDisconnectChannel(uint conn, int flags, IntPtr hwnd);
        tagPCDOPENDATA PcdGetOpenData(uint conn);
        void PcdWrOF(uint conn, char type, uint addr, int count, string values);
        string PcdRdIOF(uint conn, char type, uint addr, int count);
        void PcdWrRTC(uint conn, char type, uint addr, int[] values);
        uint[] PcdRdRTC(uint conn, char type, uint addr, int count);
    }

    public static class CSComm
    {
        public static ISComm CreateObject(string appDir)
        {
            return new SimulatedComm();
        }
    }

    internal class SimulatedComm : ISComm
    {
        // the one simulated controller: its media by type char ('F', 'R', ...) and address
        private static readonly Dictionary<char, Dictionary<uint, uint>> Media = new Dictionary<char, Dictionary<uint, uint>>();
        private static readonly Dictionary<uint, tagPCDOPENDATA> Connections = new Dictionary<uint, tagPCDOPENDATA>();
        private static uint lastConnection;

        public void PcdRdChanSetupFromIni(string iniPath, string section, ref tagPCDOPENDATA data)
        {
            var keys = ReadSection(iniPath, section);
            string value;
            data.szChannel = keys.TryGetValue("Channel", out value) ? value : null;
            data.nStation = keys.TryGetValue("Station", out value) && int.TryParse(value, out var station) ? station : 0;
        }

        public void PcdConnectChannel(ref uint conn, ref tagPCDOPENDATA data, int flags, IntPtr hwnd)
        {
            if (string.IsNullOrEmpty(data.szChannel))
                throw new COMException("No communication channel is set up.");
            data.bPortOpen = data.bConnected = true;
            lock (Connections)
            {
                conn = ++lastConnection;
                Connections[conn] = data;
            }
        }

        public void PcdDisconnectChannel(uint conn, int flags, IntPtr hwnd)
        {
            lock (Connections)
                Connections.Remove(conn);
        }

        public tagPCDOPENDATA PcdGetOpenData(uint conn)
        {
            lock (Connections)
                return Connections.TryGetValue(conn, out var data) ? data : default(tagPCDOPENDATA);
        }

        public void PcdWrOF(uint conn, char type, uint addr, int count, string values)
        {
            var written = new uint[count];
            for (int i = 0; i < count; i++)
                written[i] = values[i] == '1' ? 1u : 0u;
            Write(conn, type, addr, written);
        }

        public string PcdRdIOF(uint conn, char type, uint addr, int count)
        {
            var text = new char[count];
            var values = Read(conn, type, addr, count);
            for (int i = 0; i < count; i++)
                text[i] = values[i] != 0 ? '1' : '0';
            return new string(text);
        }

        public void PcdWrRTC(uint conn, char type, uint addr, int[] values)
        {
            Write(conn, type, addr, Array.ConvertAll(values, v => unchecked((uint)v)));
        }

        public uint[] PcdRdRTC(uint conn, char type, uint addr, int count)
        {
            return Read(conn, type, addr, count);
        }

        private static void Write(uint conn, char type, uint addr, uint[] values)
        {
            CheckConnected(conn);
            lock (Media)
            {
                if (!Media.TryGetValue(type, out var medium))
                    Media[type] = medium = new Dictionary<uint, uint>();
                for (uint i = 0; i < values.Length; i++)
                    medium[addr + i] = values[i];
            }
        }

        private static uint[] Read(uint conn, char type, uint addr, int count)
        {
            CheckConnected(conn);
            var values = new uint[count];
            lock (Media)
            {
                if (Media.TryGetValue(type, out var medium))
                    for (uint i = 0; i < count; i++)
                        medium.TryGetValue(addr + i, out values[i]);
            }
            return values;
        }

        private static void CheckConnected(uint conn)
        {
            lock (Connections)
                if (!Connections.ContainsKey(conn))
                    throw new COMException("The channel is not connected.");
        }

        // the entries of one [section] of an INI file
        private static Dictionary<string, string> ReadSection(string iniPath, string section)
        {
            var keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(iniPath))
                return keys;
            bool inSection = false;
            foreach (var raw in File.ReadAllLines(iniPath))
            {
                var line = raw.Trim();
                if (line.StartsWith("["))
                    inSection = string.Equals(line.Trim('[', ']'), section, StringComparison.OrdinalIgnoreCase);
                else if (inSection && line.Contains("="))
                {
                    int eq = line.IndexOf('=');
                    keys[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return keys;
        }
    }
}
