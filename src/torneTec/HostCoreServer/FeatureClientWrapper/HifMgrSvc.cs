/*
 * Bridges the host interface manager's native API to managed callers. Native device info records
 * become HostInterfaceManagerDeviceInfo objects with UTF-8 strings and dotted IPv4 text. Generic
 * helpers move primitive values to and from byte arrays through BitConverter. The remaining
 * methods cast IntPtr handles to native pointers, call one Module1.DsHIM_ function and wrap its
 * integer return code in a FeatureCallResult. ReceiveEvent also creates a managed event packet and
 * hands it to the caller only when the native call returns zero.
 */
using System;
using System.Text;

namespace torneTec.HostCoreServer.FeatureClientWrapper {
    using HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio;
    using HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio.Feature;

    public partial class HifMgrSvc {
        /// <summary>
        /// Returns an object only for DS_HIMS_DEVICEINFO_GENERIC. Every other listed type and any
        /// unlisted value fall through to null, so callers must test the result before use.
        /// </summary>
        public static unsafe HostInterfaceManagerDeviceInfo CreateHifMgrDeviceInfo(DsHIMSDeviceInfo c_deviceInfo
            , HostInterfaceManagerDeviceInfoType infoType) {

            switch (infoType) {
                case HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_GENERIC:
                    HostInterfaceManagerDeviceInfo info = new HostInterfaceManagerDeviceInfo(HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_GENERIC);
                    // Copies the native record's fields into the new object before it is returned.
                    InitHifMgrDeviceInfo(info, c_deviceInfo, HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_GENERIC);
                    return info;
                case HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_MODULE:
                case HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_2904:
                case HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_2908:
                case HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_2912:
                case HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_2916CNX:
                case HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_2918:
                case HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_2924:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Copies every device field of the native info; names are UTF-8 C strings, IP address and
        /// subnet mask become dotted text.
        /// </summary>
        private static unsafe void InitHifMgrDeviceInfo(HostInterfaceManagerDeviceInfo info, DsHIMSDeviceInfo c_deviceInfo
            , HostInterfaceManagerDeviceInfoType infoType) {
            info.SystemName = CvtlTypeConverter.ToManagedString(c_deviceInfo.systemName, StringEncoding.SE_UTF8);
            info.SystemId = c_deviceInfo.systemId;
            info.BoardName = CvtlTypeConverter.ToManagedString(c_deviceInfo.boardName, StringEncoding.SE_UTF8);
            info.SerialNumber = c_deviceInfo.serialNumber;
            info.DsNumber = c_deviceInfo.dsNumber;
            info.IpAddress = ConvertIpv4AddressToString(c_deviceInfo.ipAddress);
            info.SubnetMask = ConvertIpv4AddressToString(c_deviceInfo.subnetMask);
            info.InterfaceType = c_deviceInfo.interfaceType;
            info.ProtocolType = c_deviceInfo.protocolType;
            info.AliasName = CvtlTypeConverter.ToManagedString(c_deviceInfo.aliasName, StringEncoding.SE_UTF8);
            info.DsCnHimVersion = c_deviceInfo.dsCnHimVersion;
            info.AccessId = c_deviceInfo.accessId;
            info.BoardType = CvtlTypeConverter.ToManagedString(c_deviceInfo.boardType, StringEncoding.SE_UTF8);
            info.MacAddress = CvtlTypeConverter.ToManagedString(c_deviceInfo.macAddress, StringEncoding.SE_UTF8);
        }

        /// <summary>
        /// Selects the BitConverter reader by testing typeof(T) against ten primitive types, then
        /// reads from offset 0 in the machine's byte order. Bytes past the type's size are ignored,
        /// and a null or too short array throws. Example: T = int with {1, 0, 0, 0} gives 1 on a
        /// little-endian machine.
        /// </summary>
        public static unsafe T ConvertToClrType<T>(byte[] bytes) {
            if (typeof(T) == typeof(bool)) {
                // Boxing through object is what lets the compiler accept a cast from a concrete
                // type to T. The cast cannot fail because T was just tested.
                return (T)(object)BitConverter.ToBoolean(bytes, 0);
            }
            else if (typeof(T) == typeof(char)) {
                return (T)(object)BitConverter.ToChar(bytes, 0);
            }
            else if (typeof(T) == typeof(double)) {
                return (T)(object)BitConverter.ToDouble(bytes, 0);
            }
            else if (typeof(T) == typeof(Int16)) {
                return (T)(object)BitConverter.ToInt16(bytes, 0);
            }
            else if (typeof(T) == typeof(Int32)) {
                return (T)(object)BitConverter.ToInt32(bytes, 0);
            }
            else if (typeof(T) == typeof(Int64)) {
                return (T)(object)BitConverter.ToInt64(bytes, 0);
            }
            else if (typeof(T) == typeof(float)) {
                return (T)(object)BitConverter.ToSingle(bytes, 0);
            }
            else if (typeof(T) == typeof(ushort)) {
                return (T)(object)BitConverter.ToUInt16(bytes, 0);
            }
            else if (typeof(T) == typeof(uint)) {
                return (T)(object)BitConverter.ToUInt32(bytes, 0);
            }
            else if (typeof(T) == typeof(ulong)) {
                return (T)(object)BitConverter.ToUInt64(bytes, 0);
            }
            else {
                // Any other T, such as byte or decimal, yields default(T): zero, false or null.
                // The caller cannot tell this apart from a real zero.
                return default(T);
            }
        }

        /// <summary>
        /// Inverse of ConvertToClrType. The array length equals the type's size, for example 1 for
        /// bool and 8 for double, in machine byte order. So 258 as int becomes {2, 1, 0, 0} on
        /// little-endian and converts back to 258. Unsupported types give null rather than a
        /// default.
        /// </summary>
        public static unsafe byte[] ConvertToByteArray<T>(T value) {
            if (typeof(T) == typeof(bool)) {
                return BitConverter.GetBytes((bool)(object)value);
            }
            else if (typeof(T) == typeof(char)) {
                return BitConverter.GetBytes((char)(object)value);
            }
            else if (typeof(T) == typeof(double)) {
                return BitConverter.GetBytes((double)(object)value);
            }
            else if (typeof(T) == typeof(Int16)) {
                return BitConverter.GetBytes((Int16)(object)value);
            }
            else if (typeof(T) == typeof(Int32)) {
                return BitConverter.GetBytes((int)(object)value);
            }
            else if (typeof(T) == typeof(Int64)) {
                return BitConverter.GetBytes((Int64)(object)value);
            }
            else if (typeof(T) == typeof(float)) {
                return BitConverter.GetBytes((float)(object)value);
            }
            else if (typeof(T) == typeof(ushort)) {
                return BitConverter.GetBytes((ushort)(object)value);
            }
            else if (typeof(T) == typeof(uint)) {
                return BitConverter.GetBytes((uint)(object)value);
            }
            else if (typeof(T) == typeof(ulong)) {
                return BitConverter.GetBytes((ulong)(object)value);
            }
            else {
                return null;
            }
        }

        public static unsafe Int32 ConvertIpv4AddressToInt32(string ipString) {
            return BitConverter.ToInt32(System.Net.IPAddress.Parse(ipString).GetAddressBytes(), 0);
        }

        public static unsafe Int32 ConvertIpv4AddressToUInt32(string ipString) {
            // In an unchecked context the cast keeps all 32 bits, so the result equals
            // ConvertIpv4AddressToInt32 for the same text.
            return (Int32)BitConverter.ToUInt32(System.Net.IPAddress.Parse(ipString).GetAddressBytes(), 0);
        }

        public static unsafe string ConvertIpv4AddressToString(uint ipaddress) {
            return new System.Net.IPAddress(ipaddress).ToString();
        }

        public static unsafe string ConvertIpv4AddressToString(int ipaddress) {
            return new System.Net.IPAddress((long)(uint)ipaddress).ToString();
        }

        public static unsafe FeatureCallResult StopHimThreads() {
            return new FeatureCallResult(Module1.DsHIM_stopBackgroundThreads());
        }

        /// <summary>
        /// Like the wrappers after it, this only reinterprets the IntPtr arguments as native
        /// pointers and wraps the native return code. IntPtr.Zero goes through as a null pointer,
        /// and handles are not validated here.
        /// </summary>
        public static unsafe FeatureCallResult DeleteFilter(IntPtr errorList, IntPtr filterHandle) {
            return new FeatureCallResult(Module1.DsHIM_deleteFilter((DsCErrorListPool*)errorList.ToPointer(), filterHandle.ToPointer()));
        }
        public static unsafe FeatureCallResult ApplyFilter(IntPtr errorList, IntPtr filterHandle) {
            return new FeatureCallResult(Module1.DsHIM_applyFilter((DsCErrorListPool*)errorList.ToPointer(), filterHandle.ToPointer()));
        }
        public static unsafe FeatureCallResult DeleteDeviceHandle(IntPtr errorList, IntPtr cnHandle) {
            return new FeatureCallResult(Module1.DsHIM_deleteDeviceHandle((DsCErrorListPool*)errorList.ToPointer(), cnHandle.ToPointer()));
        }
        public static unsafe FeatureCallResult RequestAccessRestrictionLevel(IntPtr errorList, IntPtr restrictionHandle, UInt32 applicationId, int accessLevel) {
            return new FeatureCallResult(Module1
                .DsHIM_requestAccessRestrictionLevel((DsCErrorListPool*)errorList.ToPointer(), restrictionHandle.ToPointer(), applicationId, accessLevel));
        }
        public static unsafe FeatureCallResult DeleteAccessRestrictionHandle(IntPtr errorList, IntPtr restrictionHandle) {
            return new FeatureCallResult(Module1
                .DsHIM_deleteAccessRestrictionHandle((DsCErrorListPool*)errorList.ToPointer(), restrictionHandle.ToPointer()));
        }
        public static unsafe FeatureCallResult DeleteEventClientHandle(IntPtr errorList, IntPtr eventHandle) {
            return new FeatureCallResult(Module1
                .DsHIM_deleteEventClientHandle((DsCErrorListPool*)errorList.ToPointer(), eventHandle.ToPointer()));
        }
        public static unsafe FeatureCallResult ReceiveEvent(IntPtr errorList, IntPtr eventHandle, ref EventPacket eventPacket, uint timeout) {
            DsCErrorListPool* errList = (DsCErrorListPool*)errorList.ToPointer();
            // The packet is built before the call so the native side can fill its RawEventPacket;
            // it uses the same error list as the call.
            HifMgrEventPacket hifEventPacket = new HifMgrEventPacket(errList);
            int result = Module1
                .DsHIM_receiveEvent(errList, eventHandle.ToPointer(), hifEventPacket.RawEventPacket, timeout);
            // On success the caller receives the packet and is responsible for disposing it. On
            // any nonzero code it is disposed here and the ref argument is reset to null.
            eventPacket = hifEventPacket;
            if (result != 0) {
                hifEventPacket?.Dispose();
                eventPacket = null;
            }
            return new FeatureCallResult(result);
        }
    }
}
