/*
 * Holds the Native Wifi API's WLAN_INTF_OPCODE values as ints; the numbers must stay exactly as
 * declared, because each one stands for a setting only through that API's numbering.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    public enum WLAN_INTF_OPCODE : int
    {
        /// <summary>
        /// The start marker is 0, and no other member shares it; the first real autoconf opcode is
        /// 1.
        /// </summary>
        wlan_intf_opcode_autoconf_start = 0,
        wlan_intf_opcode_autoconf_enabled = 1,
        wlan_intf_opcode_background_scan_enabled = 2,
        wlan_intf_opcode_media_streaming_mode = 3,
        wlan_intf_opcode_radio_state = 4,
        wlan_intf_opcode_bss_type = 5,
        wlan_intf_opcode_interface_state = 6,
        wlan_intf_opcode_current_connection = 7,
        wlan_intf_opcode_channel_number = 8,
        wlan_intf_opcode_supported_infrastructure_auth_cipher_pairs = 9,
        wlan_intf_opcode_supported_adhoc_auth_cipher_pairs = 10,
        wlan_intf_opcode_supported_country_or_region_string_list = 11,
        wlan_intf_opcode_current_operation_mode = 12,
        wlan_intf_opcode_supported_safe_mode = 13,
        wlan_intf_opcode_certified_safe_mode = 14,
        /// <summary>
        /// The _start and _end members mark ranges rather than settings: autoconf ends at
        /// 0x0fffffff, msm runs from 0x10000100 to 0x1fffffff, security from 0x20010000 and IHV
        /// from 0x30000000.
        /// </summary>
        wlan_intf_opcode_autoconf_end = 0x0fffffff,
        /// <summary>
        /// Statistics at 0x10000101 and rssi at 0x10000102 are the next two numbers after this
        /// marker.
        /// </summary>
        wlan_intf_opcode_msm_start = 0x10000100,
        wlan_intf_opcode_statistics = 0x10000101,
        wlan_intf_opcode_rssi = 0x10000102,
        wlan_intf_opcode_msm_end = 0x1fffffff,
        wlan_intf_opcode_security_start = 0x20010000,
        wlan_intf_opcode_security_end = 0x2fffffff,
        wlan_intf_opcode_ihv_start = 0x30000000,
        wlan_intf_opcode_ihv_end = 0x3fffffff,
    }
}
