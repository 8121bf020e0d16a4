/*
 * Integer constants passed to and compared with native calls: boolean values, handle parameter ids
 * with the sizes of their values, filter types, filter ids with their sizes, access identifiers,
 * and event type, event id and event-packet position values. The class is abstract and holds only
 * constants, so code reads them as HifMgrConst members without an instance. Handle parameter ids
 * and filter ids match from 1 to 10 but part ways above that, so one table cannot stand in for the
 * other.
 */
using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio;

namespace torneTec.HostCoreServer.FeatureClientWrapper
{
    public abstract class HifMgrConst
    {
        public const int FCW_TRUE = 1;
        public const int FCW_FALSE = 0;
        public const int FCW_HOSTNAME_LENGTH = 80;
        #region FCW_HANDLE_FILTER_PARAM interface type enums
        /* enum defined in DsCnHimTypes as DsCnHim_interfaceType_t */
        public const int FCW_INTERFACE_TYPE_UNKNOWN = 0;
        /// <summary>
        /// Interface types run from 0 to 4, with 0 for an unknown interface. IPv4 (0) below is the
        /// only protocol type given.
        /// </summary>
        public const int FCW_INTERFACE_TYPE_ETHERNET = 1;
        public const int FCW_INTERFACE_TYPE_USB = 2;
        public const int FCW_INTERFACE_TYPE_INTERNAL = 3;
        public const int FCW_INTERFACE_TYPE_EXPANSION_INTERFACE = 4;
        #endregion
        #region FCW_HANDLE_FILTER_PARAM protocol type enums
        /* enum defined in DsCnHimTypes as DsCnHim_protocolType_t */
        public const int FCW_PROTOCOL_TYPE_IPV4 = 0;
        #endregion
        #region FCW_HANDLE_PARAM host-specific declarations
        public const int FCW_USE_CONNECTION_HANDLER = 1;
        #endregion
        #region FCW_HANDLE_PARAM_ID declarations
        /// <summary>
        /// Each handle parameter id has a size under the same suffix in the size block below. For
        /// example, FCW_HANDLE_PARAM_ID_IP_ADDRESS (6) pairs with FCW_HANDLE_PARAM_SIZE_IP_ADDRESS
        /// (4).
        /// </summary>
        public const int FCW_HANDLE_PARAM_ID_HANDLE_TYPE = 0;
        public const int FCW_HANDLE_PARAM_ID_SYSTEM_NAME = 1;
        public const int FCW_HANDLE_PARAM_ID_SYSTEM_ID = 2;
        public const int FCW_HANDLE_PARAM_ID_BOARD_NAME = 3;
        /// <summary>
        /// Shares 3 with FCW_HANDLE_PARAM_ID_BOARD_NAME, so a parameter id of 3 cannot tell which
        /// of the two names was used; both sizes are 255.
        /// </summary>
        public const int FCW_HANDLE_PARAM_ID_CN_NAME = 3;
        public const int FCW_HANDLE_PARAM_ID_SERIAL_NUMBER = 4;
        public const int FCW_HANDLE_PARAM_ID_DS_NUMBER = 5;
        public const int FCW_HANDLE_PARAM_ID_IP_ADDRESS = 6;
        public const int FCW_HANDLE_PARAM_ID_SUBNET_MASK = 7;
        public const int FCW_HANDLE_PARAM_ID_INTERFACE_TYPE = 8;
        public const int FCW_HANDLE_PARAM_ID_PROTOCOL_TYPE = 9;
        public const int FCW_HANDLE_PARAM_ID_ALIAS_NAME = 10;
        public const int FCW_HANDLE_PARAM_ID_DSCNHIM_VERSION = 11;
        public const int FCW_HANDLE_PARAM_ID_ACCESS_ID = 12;
        public const int FCW_HANDLE_PARAM_ID_DEVICE_HANDLE = 13;
        public const int FCW_HANDLE_PARAM_ID_BOARD_TYPE = 14;
        /// <summary>
        /// The ids jump from 14 to 19; 15 to 18 have no name in this block.
        /// </summary>
        public const int FCW_HANDLE_PARAM_ID_MAC_ADDRESS = 19;
        #endregion
        #region size of FCW_HANDLE_PARAM_ID declarations
        /// <summary>
        /// Value sizes are 4 for numeric values and 255 for names. The device handle is 8, the
        /// board type 15 and the MAC address 32.
        /// </summary>
        public const int FCW_HANDLE_PARAM_SIZE_HANDLE_TYPE = 4;
        public const int FCW_HANDLE_PARAM_SIZE_SYSTEM_NAME = 255;
        public const int FCW_HANDLE_PARAM_SIZE_SYSTEM_ID = 4;
        public const int FCW_HANDLE_PARAM_SIZE_BOARD_NAME = 255;
        public const int FCW_HANDLE_PARAM_SIZE_CN_NAME = 255;
        public const int FCW_HANDLE_PARAM_SIZE_SERIAL_NUMBER = 4;
        public const int FCW_HANDLE_PARAM_SIZE_DS_NUMBER = 4;
        /// <summary>
        /// A size of 4 fits one IPv4 address, the only protocol type defined above.
        /// </summary>
        public const int FCW_HANDLE_PARAM_SIZE_IP_ADDRESS = 4;
        public const int FCW_HANDLE_PARAM_SIZE_SUBNET_MASK = 4;
        public const int FCW_HANDLE_PARAM_SIZE_INTERFACE_TYPE = 4;
        public const int FCW_HANDLE_PARAM_SIZE_PROTOCOL_TYPE = 4;
        public const int FCW_HANDLE_PARAM_SIZE_ALIAS_NAME = 255;
        public const int FCW_HANDLE_PARAM_SIZE_DSCNHIM_VERSION = 4;
        public const int FCW_HANDLE_PARAM_SIZE_ACCESS_ID = 4;
        public const int FCW_HANDLE_PARAM_SIZE_DEVICE_HANDLE = 8;
        public const int FCW_HANDLE_PARAM_SIZE_BOARD_TYPE = 15;
        /// <summary>
        /// Event type, module, application and event id sizes have no handle parameter id in this
        /// class; their ids appear among the filter ids.
        /// </summary>
        public const int FCW_HANDLE_PARAM_SIZE_EVENT_TYPE = 4;
        public const int FCW_HANDLE_PARAM_SIZE_MODULE_ID = 4;
        public const int FCW_HANDLE_PARAM_SIZE_APPLICATION_ID = 4;
        public const int FCW_HANDLE_PARAM_SIZE_EVENT_ID = 4;
        public const int FCW_HANDLE_PARAM_SIZE_MAC_ADDRESS = 32;
        #endregion
        #region id constants for filters
        /* enum defined in DsCnHim as FCW_FilterType_t */
        public const int FCW_FILTER_TYPE_UNSPECIFIED = 0;
        public const int FCW_FILTER_TYPE_DEVICE_LIST = 1;
        public const int FCW_FILTER_TYPE_EVENT = 2;


        /// <summary>
        /// Filter ids equal the handle parameter ids from 1 to 10, then diverge. Filter 11 is
        /// EVENT_TYPE while handle parameter 11 is DSCNHIM_VERSION, and DEVICE_HANDLE is 12 here
        /// but 13 there.
        /// </summary>
        public const int FCW_FILTER_ID_SYSTEM_NAME = 1;
        public const int FCW_FILTER_ID_SYSTEM_ID = 2;
        public const int FCW_FILTER_ID_BOARD_NAME = 3;
        /// <summary>
        /// Shares 3 with FCW_FILTER_ID_BOARD_NAME, as the matching handle parameter ids do.
        /// </summary>
        public const int FCW_FILTER_ID_CN_NAME = 3;
        public const int FCW_FILTER_ID_SERIAL_NUMBER = 4;
        public const int FCW_FILTER_ID_DS_NUMBER = 5;
        public const int FCW_FILTER_ID_IP_ADDRESS = 6;
        public const int FCW_FILTER_ID_SUBNET_MASK = 7;
        public const int FCW_FILTER_ID_INTERFACE_TYPE = 8;
        public const int FCW_FILTER_ID_PROTOCOL_TYPE = 9;
        public const int FCW_FILTER_ID_ALIAS_NAME = 10;
        public const int FCW_FILTER_ID_EVENT_TYPE = 11;
        public const int FCW_FILTER_ID_DEVICE_HANDLE = 12;
        public const int FCW_FILTER_ID_MODULE_ID = 13;
        public const int FCW_FILTER_ID_APPLICATION_ID = 14;
        public const int FCW_FILTER_ID_EVENT_ID = 15;
        public const int FCW_FILTER_ID_BOARD_TYPE = 16;
        public const int FCW_FILTER_ID_MAC_ADDRESS = 17;
        public const int FCW_FILTER_ID_CONNECTION_HANDLER = 18;
        #endregion
        #region filter parameter size

        /// <summary>
        /// 255 equals the size of each name filter below: system, board, CN and alias name.
        /// </summary>
        public const int FCW_FILTER_STRING_LENGTH = 255;

        /// <summary>
        /// Each filter size equals the handle parameter size of the same name. The connection
        /// handler size has no handle counterpart, and handle type, DSCNHIM version and access id
        /// have no filter size.
        /// </summary>
        public const int FCW_FILTER_PARAM_SIZE_SYSTEM_NAME = 255;
        public const int FCW_FILTER_PARAM_SIZE_SYSTEM_ID = 4;
        public const int FCW_FILTER_PARAM_SIZE_BOARD_NAME = 255;
        public const int FCW_FILTER_PARAM_SIZE_CN_NAME = 255;
        public const int FCW_FILTER_PARAM_SIZE_SERIAL_NUMBER = 4;
        public const int FCW_FILTER_PARAM_SIZE_DS_NUMBER = 4;
        public const int FCW_FILTER_PARAM_SIZE_BOARD_TYPE = 15;
        public const int FCW_FILTER_PARAM_SIZE_IP_ADDRESS = 4;
        public const int FCW_FILTER_PARAM_SIZE_SUBNET_MASK = 4;
        public const int FCW_FILTER_PARAM_SIZE_INTERFACE_TYPE = 4;
        public const int FCW_FILTER_PARAM_SIZE_PROTOCOL_TYPE = 4;
        public const int FCW_FILTER_PARAM_SIZE_ALIAS_NAME = 255;
        public const int FCW_FILTER_PARAM_SIZE_EVENT_TYPE = 4;
        public const int FCW_FILTER_PARAM_SIZE_DEVICE_HANDLE = 8;
        public const int FCW_FILTER_PARAM_SIZE_MODULE_ID = 4;
        public const int FCW_FILTER_PARAM_SIZE_APPLICATION_ID = 4;
        public const int FCW_FILTER_PARAM_SIZE_EVENT_ID = 4;
        public const int FCW_FILTER_PARAM_SIZE_MAC_ADDRESS = 32;
        public const int FCW_FILTER_PARAM_SIZE_CONNECTION_HANDLER = 4;
        #endregion
        #region CCP applicaiton access identifiers
        public const int FCW_BASIC_ACCESS = 0x00010001; /* This constant must be identical with DS_BASIC_ACCESS */

        public const int FCW_CN_SHARED_APPL_BASIC_ACCESS = 0x00010002;  /* This constant must be identical with DS_CN_SHARED_APPL_BASIC_ACCESS */
        public const int FCW_CN_SHARED_APPL_SHARED_ACCESS = 0x00020002; /* This constant must be identical with DS_CN_SHARED_APPL_SHARED_ACCESS */
        public const int FCW_CN_SHARED_APPL_EXCLUSIVE_ACCESS = 0x00030002; /* This constant must be identical with DS_CN_SHARED_APPL_EXCLUSIVE_ACCESS */

        public const int FCW_CN_EXCLUSIVE_ACCESS = 0x00010003;
        #endregion

        #region Event-Informations for System-Event

        // Possible values of FCW_HANDLE_FILTER_PARAM_EVENT_TYPE id
        public const int FCW_EVENT_TYPE_BASE_EVENTS = 1;
        public const int FCW_EVENT_TYPE_SYSTEM_EVENTS = 2;
        // Possible values of system event
        public const int FCW_BASE_EVENT_SWITCHED_OFF = 0x12700001;
        public const int FCW_BASE_EVENT_SWITCHED_ON = 0x12700002;
        // Parameter position within an event packet
        public const int FCW_BASE_EVENT_PARPOS_EVENT_PACKET_VERSION = 0x00000001;
        public const int FCW_BASE_EVENT_PARPOS_DS_NUMBER = 0x00000002;
        public const int FCW_BASE_EVENT_PARPOS_SERIAL_NUMBER = 0x00000003;
        public const int FCW_BASE_EVENT_PARPOS_DSCNHIM_VERSION = 0x00000004;
        public const int FCW_BASE_EVENT_PARPOS_INTERFACE_TYPE = 0x00000005;
        public const int FCW_BASE_EVENT_PARPOS_IP_ADDRESS = 0x00000006;
        public const int FCW_BASE_EVENT_PARPOS_SUBNET_MASK = 0x00000007;
        public const int FCW_BASE_EVENT_PARPOS_BOARD_NAME = 0x00000009;
        /// <summary>
        /// Shares position 9 with FCW_BASE_EVENT_PARPOS_BOARD_NAME, just as the board and CN names
        /// share id 3 above.
        /// </summary>
        public const int FCW_BASE_EVENT_PARPOS_CN_NAME = 0x00000009;
        public const int FCW_BASE_EVENT_PARPOS_SYSTEM_NAME = 0x0000000a;
        #endregion
    }
}
