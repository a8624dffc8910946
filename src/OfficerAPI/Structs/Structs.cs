/*
 * Plain structs shaped for native interop. With no StructLayout they default to sequential layout,
 * LPStr fields become null-terminated char pointers, and nested data stays a raw IntPtr that the
 * reader must follow with Marshal calls.
 */
using System.Runtime.InteropServices;
using synoVio.Enums;

namespace synoVio.OfficerAPI.Structs
{
    internal struct eAppData
    {
        public eOsType osType;
        public eAppType appType;
        public ulong lastAuthDt;
    }

    internal struct eDeviceData
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string deviceInfo;
        [MarshalAs(UnmanagedType.LPStr)]
        public string deviceName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string deviceDesc;
        [MarshalAs(UnmanagedType.I1)]
        public bool isLoginPermitted;
        public uint appsCount;
        public System.IntPtr appsData;
    }

    internal struct eEventList
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string @event;
        public System.IntPtr next;
    }

    internal struct eUserData
    {
        /// <summary>
        /// Without MarshalAs this bool uses the default four-byte BOOL, whereas isLoginPermitted in
        /// eDeviceData is marshaled as one byte.
        /// </summary>
        public bool isInternal;
        [MarshalAs(UnmanagedType.LPStr)]
        public string phoneNumber;
        public uint maxDevicesCount;
        public uint devicesCount;
        public System.IntPtr devicesData;
    }
}
