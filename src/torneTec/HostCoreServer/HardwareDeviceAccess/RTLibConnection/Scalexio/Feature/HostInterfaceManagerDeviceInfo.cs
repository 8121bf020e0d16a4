namespace torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio.Feature
{
    /// <summary>
    /// Kind of device info; only the generic kind is converted to a managed device info.
    /// </summary>
    public enum HostInterfaceManagerDeviceInfoType
    {
        DS_HIMS_DEVICEINFO_GENERIC,
        DS_HIMS_DEVICEINFO_MODULE,
        DS_HIMS_DEVICEINFO_2904,
        DS_HIMS_DEVICEINFO_2908,
        DS_HIMS_DEVICEINFO_2912,
        DS_HIMS_DEVICEINFO_2916CNX,
        DS_HIMS_DEVICEINFO_2918,
        DS_HIMS_DEVICEINFO_2924
    }

    /// <summary>
    /// Managed copy of a native device info; IP address and subnet mask are dotted text.
    /// </summary>
    public class HostInterfaceManagerDeviceInfo
    {
        public HostInterfaceManagerDeviceInfo(HostInterfaceManagerDeviceInfoType infoType)
        {
            InfoType = infoType;
        }

        public HostInterfaceManagerDeviceInfoType InfoType { get; private set; }
        public string SystemName { get; set; }
        public uint SystemId { get; set; }
        public string BoardName { get; set; }
        public uint SerialNumber { get; set; }
        public uint DsNumber { get; set; }
        public string IpAddress { get; set; }
        public string SubnetMask { get; set; }
        public int InterfaceType { get; set; }
        public int ProtocolType { get; set; }
        public string AliasName { get; set; }
        public uint DsCnHimVersion { get; set; }
        public uint AccessId { get; set; }
        public string BoardType { get; set; }
        public string MacAddress { get; set; }
    }
}
