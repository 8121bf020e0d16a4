/*
 * Checks the conversions between native structures, byte arrays, IPv4 addresses and encoded
 * strings. Each test builds native data in memory, converts it through HifMgrSvc or
 * CvtlTypeConverter and compares the result with the expected managed values. Native text fields
 * are filled with Put before any conversion. Values are tested as round trips through a byte array
 * and back. Primal strings are created, initialized, copied and destroyed in that order, so the
 * copy has to outlive its source.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using torneTec.HostCoreServer.FeatureClientWrapper;
using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio.Feature;
using Xunit;

namespace FeatureClientWrapper.Tests
{
    /// <summary>
    /// Device info, value, address and string conversion.
    /// </summary>
    public unsafe class ConversionTests
    {
        /// <summary>
        /// Writes the text as UTF-8 with a zero terminator into a fixed native buffer; nothing
        /// checks the length, so the buffer must hold the encoded bytes plus one.
        /// </summary>
        private static void Put(sbyte* field, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text + "\0");
            Marshal.Copy(bytes, 0, (IntPtr)field, bytes.Length);
        }

        [Fact]
        public void DeviceInfo_GenericConvertsEveryField_OtherTypesGiveNull()
        {
            // The address and mask come from the wrapper's own parser, so the test checks only
            // that they convert back to the same dotted text, not any byte order.
            DsHIMSDeviceInfo native = new DsHIMSDeviceInfo
            {
                systemId = 11, serialNumber = 12, dsNumber = 13, interfaceType = HifMgrConst.FCW_INTERFACE_TYPE_ETHERNET,
                protocolType = HifMgrConst.FCW_PROTOCOL_TYPE_IPV4, dsCnHimVersion = 14, accessId = 15,
                ipAddress = (uint)HifMgrSvc.ConvertIpv4AddressToUInt32("192.168.0.10"),
                subnetMask = (uint)HifMgrSvc.ConvertIpv4AddressToUInt32("255.255.255.0")
            };
            Put(native.systemName, "Bench");
            Put(native.boardName, "Processing Unit");
            Put(native.aliasName, "Rack A");
            Put(native.boardType, "DS6001");
            Put(native.macAddress, "00:11:22:33:44:55");

            HostInterfaceManagerDeviceInfo info = HifMgrSvc.CreateHifMgrDeviceInfo(native,
                HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_GENERIC);

            Assert.Equal(HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_GENERIC, info.InfoType);
            // The expected values are listed in the same order as the properties in the second
            // array, with InterfaceType and ProtocolType compared as plain ints.
            Assert.Equal(new object[] { "Bench", 11u, "Processing Unit", 12u, 13u, "192.168.0.10", "255.255.255.0", 1, 0,
                                        "Rack A", 14u, 15u, "DS6001", "00:11:22:33:44:55" },
                new object[] { info.SystemName, info.SystemId, info.BoardName, info.SerialNumber, info.DsNumber, info.IpAddress,
                               info.SubnetMask, info.InterfaceType, info.ProtocolType, info.AliasName, info.DsCnHimVersion,
                               info.AccessId, info.BoardType, info.MacAddress });
            // The same native data asked for as another info type is expected to give null rather
            // than a partly filled object.
            Assert.Null(HifMgrSvc.CreateHifMgrDeviceInfo(native, HostInterfaceManagerDeviceInfoType.DS_HIMS_DEVICEINFO_2912));
        }

        /// <summary>
        /// Bytes and back, so a case passes only if both directions agree on the size and layout of
        /// the type.
        /// </summary>
        private static T RoundTrip<T>(T value)
        {
            return HifMgrSvc.ConvertToClrType<T>(HifMgrSvc.ConvertToByteArray(value));
        }

        [Fact]
        public void Values_RoundTripEachType_UnsupportedGiveDefault()
        {
            Assert.True(RoundTrip(true));
            Assert.Equal('é', RoundTrip('é'));
            Assert.Equal(-2.5, RoundTrip(-2.5));
            Assert.Equal((short)-300, RoundTrip((short)-300));
            Assert.Equal(-70000, RoundTrip(-70000));
            // A value outside the 32-bit range shows that a long is carried in full and not
            // truncated.
            Assert.Equal(-5000000000L, RoundTrip(-5000000000L));
            Assert.Equal(1.25f, RoundTrip(1.25f));
            Assert.Equal((ushort)65000, RoundTrip((ushort)65000));
            Assert.Equal(4000000000u, RoundTrip(4000000000u));
            Assert.Equal(ulong.MaxValue, RoundTrip(ulong.MaxValue));

            // decimal is not handled: converting it to bytes is expected to give null, and
            // converting 16 zero bytes back is expected to give the default 0.
            Assert.Null(HifMgrSvc.ConvertToByteArray(1.5m));
            Assert.Equal(0m, HifMgrSvc.ConvertToClrType<decimal>(new byte[16]));
        }

        [Fact]
        public void Ipv4_RoundTrips_MalformedThrows()
        {
            // The signed and unsigned parsers must both give a value that
            // ConvertIpv4AddressToString turns back into the same text.
            Assert.Equal("192.168.0.10", HifMgrSvc.ConvertIpv4AddressToString(HifMgrSvc.ConvertIpv4AddressToInt32("192.168.0.10")));
            Assert.Equal("192.168.0.10",
                HifMgrSvc.ConvertIpv4AddressToString((uint)HifMgrSvc.ConvertIpv4AddressToUInt32("192.168.0.10")));
            // A non-numeric octet must raise FormatException rather than return a value.
            Assert.Throws<FormatException>(() => HifMgrSvc.ConvertIpv4AddressToInt32("192.168.0.x"));
        }

        [Fact]
        public void ToManagedString_DecodesEachEncoding()
        {
            // Reading must stop at each buffer's terminator: the UTF-8 buffer carries a further
            // byte after its zero that the expected result leaves out, and the UTF-16 buffer ends
            // in a two-byte zero.
            fixed (byte* utf8 = new byte[] { 0x63, 0xC3, 0xA9, 0, 0x78 })
            fixed (byte* utf16 = new byte[] { 0x41, 0, 0x00, 0x01, 0, 0, 0x43, 0 })
            fixed (byte* cp1252 = new byte[] { 0x63, 0xE9, 0 })
            fixed (byte* ascii = new byte[] { 0x61, 0x62, 0 })
            {
                Assert.Equal("cé", CvtlTypeConverter.ToManagedString((sbyte*)utf8, StringEncoding.SE_UTF8));
                Assert.Equal("A\u0100", CvtlTypeConverter.ToManagedString((sbyte*)utf16, StringEncoding.SE_UTF16));
                Assert.Equal("cé", CvtlTypeConverter.ToManagedString((sbyte*)cp1252, StringEncoding.SE_CP1252));
                Assert.Equal("ab", CvtlTypeConverter.ToManagedString((sbyte*)ascii, StringEncoding.SE_ASCII));
                // SE_LOCALE is expected to read plain ASCII bytes the same way as SE_ASCII.
                Assert.Equal("ab", CvtlTypeConverter.ToManagedString((sbyte*)ascii, StringEncoding.SE_LOCALE));
            }
        }

        [Fact]
        public void PrimalString_ReadsBackWhatWasWritten_CopySurvivesDestruction()
        {
            // SE_ASCII is left out because the test string holds a non-ASCII character.
            foreach (StringEncoding encoding in Enum.GetValues<StringEncoding>().Where(e => e != StringEncoding.SE_ASCII))
            {
                std.PrimalString original, copy;
                NativeMethods.CreatePrimalString(&original);
                CvtlTypeConverter.InitializePrimalString(&original, "Ré", encoding);
                // The copy is taken before the original is destroyed, and reading it afterwards is
                // expected to give the text back, so the copy must not depend on the original's
                // storage.
                std.PrimalString.CopyPrimal(&copy, &original);
                std.PrimalString.DestroyPrimal(&original);

                Assert.Equal("Ré", CvtlTypeConverter.ToManagedString(NativeMethods.GetPrimalStringData(&copy), encoding));
                std.PrimalString.DestroyPrimal(&copy);
            }
        }

        [Fact]
        public void StringList_HoldsEachStringInItsEncoding()
        {
            // The list is built in UTF-16, so each PrimalList entry is read back in that encoding
            // and must equal the managed string at the same index.
            using (StringListWrapper list = new StringListWrapper(new[] { "one", "zwölf" }, StringEncoding.SE_UTF16))
            {
                Assert.Equal(2, list.Count);
                Assert.Equal(list.ManagedList, new[] { 0, 1 }.Select(i =>
                    CvtlTypeConverter.ToManagedString(list.PrimalList[i], StringEncoding.SE_UTF16)));
            }
        }
    }
}
