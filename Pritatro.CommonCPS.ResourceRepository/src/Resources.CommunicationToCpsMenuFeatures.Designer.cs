namespace Pritatro.CommonCPS.ResourceRepository {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        
        public static string CommunicationXnlAuthenticationFailure {
            get {
                return ResourceManager.GetString("CommunicationXnlAuthenticationFailure", resourceCulture);
            }
        }
        
        public static string CommunicationXnlAuthenticationRequestFailure {
            get {
                return ResourceManager.GetString("CommunicationXnlAuthenticationRequestFailure", resourceCulture);
            }
        }
        
        public static string CommunicationXnlConnectFailure {
            get {
                return ResourceManager.GetString("CommunicationXnlConnectFailure", resourceCulture);
            }
        }
        
        public static string CommunicationXnlConnectionAbort {
            get {
                return ResourceManager.GetString("CommunicationXnlConnectionAbort", resourceCulture);
            }
        }
        
        public static string CommunicationXnlConnectionInitFailure {
            get {
                return ResourceManager.GetString("CommunicationXnlConnectionInitFailure", resourceCulture);
            }
        }
        
        public static string CommunicationXnlConnectionRequestFailure {
            get {
                return ResourceManager.GetString("CommunicationXnlConnectionRequestFailure", resourceCulture);
            }
        }
        
        public static string CommunicationXnlGenericFailure {
            get {
                return ResourceManager.GetString("CommunicationXnlGenericFailure", resourceCulture);
            }
        }
        
        public static string CommunicationXnlInvalidArgument {
            get {
                return ResourceManager.GetString("CommunicationXnlInvalidArgument", resourceCulture);
            }
        }
        
        public static string CommunicationXnlInvalidTransactionID {
            get {
                return ResourceManager.GetString("CommunicationXnlInvalidTransactionID", resourceCulture);
            }
        }
        
        public static string CommunicationXnlNoMasterBroadcast {
            get {
                return ResourceManager.GetString("CommunicationXnlNoMasterBroadcast", resourceCulture);
            }
        }
        
        public static string CommunicationXnlNotConnected {
            get {
                return ResourceManager.GetString("CommunicationXnlNotConnected", resourceCulture);
            }
        }
        
        public static string CommunicationXnlNotDualBoard {
            get {
                return ResourceManager.GetString("CommunicationXnlNotDualBoard", resourceCulture);
            }
        }
        
        public static string CommunicationXnlNotInitialized {
            get {
                return ResourceManager.GetString("CommunicationXnlNotInitialized", resourceCulture);
            }
        }
        
        public static string CommunicationXnlNotSupportedCommand {
            get {
                return ResourceManager.GetString("CommunicationXnlNotSupportedCommand", resourceCulture);
            }
        }
        
        public static string CommunicationXnlOSFailure {
            get {
                return ResourceManager.GetString("CommunicationXnlOSFailure", resourceCulture);
            }
        }
        
        public static string CommunicationXnlReceiveMessageFailure {
            get {
                return ResourceManager.GetString("CommunicationXnlReceiveMessageFailure", resourceCulture);
            }
        }
        
        public static string CommunicationXnlReceiveMessageTimeout {
            get {
                return ResourceManager.GetString("CommunicationXnlReceiveMessageTimeout", resourceCulture);
            }
        }
        
        public static string Compare_Versions_Bad_Format {
            get {
                return ResourceManager.GetString("Compare_Versions_Bad_Format", resourceCulture);
            }
        }
        
        public static string CompleteRadioBatchJob {
            get {
                return ResourceManager.GetString("CompleteRadioBatchJob", resourceCulture);
            }
        }
        
        public static string ComponentDeploySessionIdNotMatched {
            get {
                return ResourceManager.GetString("ComponentDeploySessionIdNotMatched", resourceCulture);
            }
        }
        
        public static string ComponentReadFileFailure {
            get {
                return ResourceManager.GetString("ComponentReadFileFailure", resourceCulture);
            }
        }
        
        public static string ComponentReadIshListFailure {
            get {
                return ResourceManager.GetString("ComponentReadIshListFailure", resourceCulture);
            }
        }
        
        public static string ComponentSessionBusy {
            get {
                return ResourceManager.GetString("ComponentSessionBusy", resourceCulture);
            }
        }
        
        public static string ComponentSessionDeployFailure {
            get {
                return ResourceManager.GetString("ComponentSessionDeployFailure", resourceCulture);
            }
        }
        
        public static string ComponentSessionFailure {
            get {
                return ResourceManager.GetString("ComponentSessionFailure", resourceCulture);
            }
        }
        
        public static string CONFIGURATION_ALREADY_CONVERT_BEFORE {
            get {
                return ResourceManager.GetString("CONFIGURATION_ALREADY_CONVERT_BEFORE", resourceCulture);
            }
        }
        
        public static string Configuration_Must_Selected_Schedule_Job {
            get {
                return ResourceManager.GetString("Configuration_Must_Selected_Schedule_Job", resourceCulture);
            }
        }
        
        public static string CONFIGURATIONMISSING {
            get {
                return ResourceManager.GetString("CONFIGURATIONMISSING", resourceCulture);
            }
        }
        
        public static string ConfigurePasswordPerDevice {
            get {
                return ResourceManager.GetString("ConfigurePasswordPerDevice", resourceCulture);
            }
        }
        
        public static string Confirm_DeleteJob_With_Amount {
            get {
                return ResourceManager.GetString("Confirm_DeleteJob_With_Amount", resourceCulture);
            }
        }
        
        public static string Confirm_DeleteRadio {
            get {
                return ResourceManager.GetString("Confirm_DeleteRadio", resourceCulture);
            }
        }
        
        public static string Confirm_DeleteRadiowithLicenseForAstro {
            get {
                return ResourceManager.GetString("Confirm_DeleteRadiowithLicenseForAstro", resourceCulture);
            }
        }
        
        public static string Confirm_DeleteRadiowithLicenseForPCR {
            get {
                return ResourceManager.GetString("Confirm_DeleteRadiowithLicenseForPCR", resourceCulture);
            }
        }
        
        public static string Confirm_Deletion_ID {
            get {
                return ResourceManager.GetString("Confirm_Deletion_ID", resourceCulture);
            }
        }
        
        public static string Confirm_DiscardCodeplugChanges {
            get {
                return ResourceManager.GetString("Confirm_DiscardCodeplugChanges", resourceCulture);
            }
        }
        
        public static string Confirm_DiscardCodeplugChanges_PCR {
            get {
                return ResourceManager.GetString("Confirm_DiscardCodeplugChanges_PCR", resourceCulture);
            }
        }
        
        public static string Confirm_Password_No_Colon {
            get {
                return ResourceManager.GetString("Confirm_Password_No_Colon", resourceCulture);
            }
        }
        
        public static string Confirm_RecoverAllLicense {
            get {
                return ResourceManager.GetString("Confirm_RecoverAllLicense", resourceCulture);
            }
        }
        
        public static string Confirm_RecoverAllLicenseWithSettingChanged {
            get {
                return ResourceManager.GetString("Confirm_RecoverAllLicenseWithSettingChanged", resourceCulture);
            }
        }
        
        public static string Confirm_RecoverAppLicense {
            get {
                return ResourceManager.GetString("Confirm_RecoverAppLicense", resourceCulture);
            }
        }
        
        public static string Confirm_RecoverAppLicenseWithSettingChanged1 {
            get {
                return ResourceManager.GetString("Confirm_RecoverAppLicenseWithSettingChanged1", resourceCulture);
            }
        }
        
        public static string Confirm_RecoverLicense {
            get {
                return ResourceManager.GetString("Confirm_RecoverLicense", resourceCulture);
            }
        }
        
        public static string Confirm_RestoreRadio {
            get {
                return ResourceManager.GetString("Confirm_RestoreRadio", resourceCulture);
            }
        }
        
        public static string Connect_To_Server_Failed {
            get {
                return ResourceManager.GetString("Connect_To_Server_Failed", resourceCulture);
            }
        }
        
        public static string ConnectionMethod_Any {
            get {
                return ResourceManager.GetString("ConnectionMethod_Any", resourceCulture);
            }
        }
        
        public static string ConnectionMethod_ASTROPOP25 {
            get {
                return ResourceManager.GetString("ConnectionMethod_ASTROPOP25", resourceCulture);
            }
        }
        
        public static string ConnectionMethod_ASTROUSB {
            get {
                return ResourceManager.GetString("ConnectionMethod_ASTROUSB", resourceCulture);
            }
        }
        
        public static string ConnectionMethod_OvertheAir {
            get {
                return ResourceManager.GetString("ConnectionMethod_OvertheAir", resourceCulture);
            }
        }
        
        public static string ConnectionMethod_RP {
            get {
                return ResourceManager.GetString("ConnectionMethod_RP", resourceCulture);
            }
        }
        
        public static string ConnectionMethod_Wired {
            get {
                return ResourceManager.GetString("ConnectionMethod_Wired", resourceCulture);
            }
        }
        
        public static string Constrain_BluetoothDUNPeerIP_NoSame_BluetoothPANNetworkBaseAddress {
            get {
                return ResourceManager.GetString("Constrain_BluetoothDUNPeerIP_NoSame_BluetoothPANNetworkBaseAddress", resourceCulture);
            }
        }
        
        public static string Constrain_BluetoothDUNPeerIP_NoSame_PeerIP {
            get {
                return ResourceManager.GetString("Constrain_BluetoothDUNPeerIP_NoSame_PeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_BluetoothDUNPeerIP_NoSame_SubIP {
            get {
                return ResourceManager.GetString("Constrain_BluetoothDUNPeerIP_NoSame_SubIP", resourceCulture);
            }
        }
        
        public static string Constrain_BluetoothDUNSubIP_NoSame_BDUNPeerIP {
            get {
                return ResourceManager.GetString("Constrain_BluetoothDUNSubIP_NoSame_BDUNPeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_BluetoothDUNSubIP_NoSame_BluetoothPANNetworkBaseAddress {
            get {
                return ResourceManager.GetString("Constrain_BluetoothDUNSubIP_NoSame_BluetoothPANNetworkBaseAddress", resourceCulture);
            }
        }
        
        public static string Constrain_BluetoothDUNSubIP_NoSame_LocationServerIPAddress {
            get {
                return ResourceManager.GetString("Constrain_BluetoothDUNSubIP_NoSame_LocationServerIPAddress", resourceCulture);
            }
        }
        
        public static string Constrain_BluetoothDUNSubIP_NoSame_PeerIP {
            get {
                return ResourceManager.GetString("Constrain_BluetoothDUNSubIP_NoSame_PeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_BluetoothDUNSubIP_NoSame_SubIP {
            get {
                return ResourceManager.GetString("Constrain_BluetoothDUNSubIP_NoSame_SubIP", resourceCulture);
            }
        }
        
        public static string Constrain_BluetoothName_Over14Chars {
            get {
                return ResourceManager.GetString("Constrain_BluetoothName_Over14Chars", resourceCulture);
            }
        }
        
        public static string Constrain_InvalidOTARId {
            get {
                return ResourceManager.GetString("Constrain_InvalidOTARId", resourceCulture);
            }
        }
        
        public static string Constrain_InvalidRadioAlias {
            get {
                return ResourceManager.GetString("Constrain_InvalidRadioAlias", resourceCulture);
            }
        }
        
        public static string Constrain_IP_NoStartZero {
            get {
                return ResourceManager.GetString("Constrain_IP_NoStartZero", resourceCulture);
            }
        }
        
        public static string Constrain_IP_NotProperClassAFormat {
            get {
                return ResourceManager.GetString("Constrain_IP_NotProperClassAFormat", resourceCulture);
            }
        }
        
        public static string Constrain_IP_NotProperClassBFormat {
            get {
                return ResourceManager.GetString("Constrain_IP_NotProperClassBFormat", resourceCulture);
            }
        }
        
        public static string Constrain_IP_NotProperClassCFormat {
            get {
                return ResourceManager.GetString("Constrain_IP_NotProperClassCFormat", resourceCulture);
            }
        }
        
        public static string Constrain_IP_NotProperFormat {
            get {
                return ResourceManager.GetString("Constrain_IP_NotProperFormat", resourceCulture);
            }
        }
        
        public static string Constrain_IPFirstPart_NotProperNumber {
            get {
                return ResourceManager.GetString("Constrain_IPFirstPart_NotProperNumber", resourceCulture);
            }
        }
        
        public static string Constrain_PCRSubScriberIP_NotProperFormat {
            get {
                return ResourceManager.GetString("Constrain_PCRSubScriberIP_NotProperFormat", resourceCulture);
            }
        }
        
        public static string Constrain_PeerIP_NoSame_AirInterfaceIP {
            get {
                return ResourceManager.GetString("Constrain_PeerIP_NoSame_AirInterfaceIP", resourceCulture);
            }
        }
        
        public static string Constrain_PeerIP_NoSame_BluetoothPANNetworkBaseAddress {
            get {
                return ResourceManager.GetString("Constrain_PeerIP_NoSame_BluetoothPANNetworkBaseAddress", resourceCulture);
            }
        }
        
        public static string Constrain_PeerIP_NoSame_PeerIPLink2 {
            get {
                return ResourceManager.GetString("Constrain_PeerIP_NoSame_PeerIPLink2", resourceCulture);
            }
        }
        
        public static string Constrain_PeerIP_NoSame_SubIPLink2 {
            get {
                return ResourceManager.GetString("Constrain_PeerIP_NoSame_SubIPLink2", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileBluetoothDUNPeerIP_NoSame_BluetoothPANNetworkBaseAddress {
            get {
                return ResourceManager.GetString("Constrain_ProfileBluetoothDUNPeerIP_NoSame_BluetoothPANNetworkBaseAddress", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileBluetoothDUNPeerIP_NoSame_ProfilePeerIP {
            get {
                return ResourceManager.GetString("Constrain_ProfileBluetoothDUNPeerIP_NoSame_ProfilePeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileBluetoothDUNPeerIP_NoSame_ProfileSubIP {
            get {
                return ResourceManager.GetString("Constrain_ProfileBluetoothDUNPeerIP_NoSame_ProfileSubIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileBluetoothDUNPeerIP_Same_DataWideBluetoothDUNPeerIP {
            get {
                return ResourceManager.GetString("Constrain_ProfileBluetoothDUNPeerIP_Same_DataWideBluetoothDUNPeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileBluetoothDUNSubIP_NoSame_BluetoothPANNetworkBaseAddress {
            get {
                return ResourceManager.GetString("Constrain_ProfileBluetoothDUNSubIP_NoSame_BluetoothPANNetworkBaseAddress", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileBlueToothDunSubIP_NoSame_LocationServerIPAddress {
            get {
                return ResourceManager.GetString("Constrain_ProfileBlueToothDunSubIP_NoSame_LocationServerIPAddress", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileBluetoothDUNSubIP_NoSame_ProfileBDUNPeerIP {
            get {
                return ResourceManager.GetString("Constrain_ProfileBluetoothDUNSubIP_NoSame_ProfileBDUNPeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileBluetoothDUNSubIP_NoSame_ProfilePeerIP {
            get {
                return ResourceManager.GetString("Constrain_ProfileBluetoothDUNSubIP_NoSame_ProfilePeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileBluetoothDUNSubIP_NoSame_ProfileSubIP {
            get {
                return ResourceManager.GetString("Constrain_ProfileBluetoothDUNSubIP_NoSame_ProfileSubIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileBluetoothDUNSubIP_Same_DataWideBluetoothDUNSubIP {
            get {
                return ResourceManager.GetString("Constrain_ProfileBluetoothDUNSubIP_Same_DataWideBluetoothDUNSubIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfilePeerIP_NoSame_AirInterfaceIP {
            get {
                return ResourceManager.GetString("Constrain_ProfilePeerIP_NoSame_AirInterfaceIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfilePeerIP_NoSame_BluetoothPANNetworkBaseAddress {
            get {
                return ResourceManager.GetString("Constrain_ProfilePeerIP_NoSame_BluetoothPANNetworkBaseAddress", resourceCulture);
            }
        }
        
        public static string Constrain_ProfilePeerIP_Same_DataWidePeerIP {
            get {
                return ResourceManager.GetString("Constrain_ProfilePeerIP_Same_DataWidePeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileSubIP_NoSame_AirInterfaceIP {
            get {
                return ResourceManager.GetString("Constrain_ProfileSubIP_NoSame_AirInterfaceIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileSubIP_NoSame_AutomaticRegistrationServerAddressIP {
            get {
                return ResourceManager.GetString("Constrain_ProfileSubIP_NoSame_AutomaticRegistrationServerAddressIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileSubIP_NoSame_BluetoothPANNetworkBaseAddress {
            get {
                return ResourceManager.GetString("Constrain_ProfileSubIP_NoSame_BluetoothPANNetworkBaseAddress", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileSubIP_NoSame_LocationServerIPAddress {
            get {
                return ResourceManager.GetString("Constrain_ProfileSubIP_NoSame_LocationServerIPAddress", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileSubIP_NoSame_ProfilePeerIP {
            get {
                return ResourceManager.GetString("Constrain_ProfileSubIP_NoSame_ProfilePeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_ProfileSubscriberIP_Same_DataWideSubscriberIP {
            get {
                return ResourceManager.GetString("Constrain_ProfileSubscriberIP_Same_DataWideSubscriberIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubAirInterfaceIP_NoSame_AutomaticRegistrationServerAddressIP {
            get {
                return ResourceManager.GetString("Constrain_SubAirInterfaceIP_NoSame_AutomaticRegistrationServerAddressIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubAirInterfaceIP_NoSame_BlueToothDUNPeerIP {
            get {
                return ResourceManager.GetString("Constrain_SubAirInterfaceIP_NoSame_BlueToothDUNPeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubAirInterfaceIP_NoSame_BlueToothDUNSubIP {
            get {
                return ResourceManager.GetString("Constrain_SubAirInterfaceIP_NoSame_BlueToothDUNSubIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubAirInterfaceIP_NoSame_BluetoothPANNetworkBaseAddress {
            get {
                return ResourceManager.GetString("Constrain_SubAirInterfaceIP_NoSame_BluetoothPANNetworkBaseAddress", resourceCulture);
            }
        }
        
        public static string Constrain_SubAirInterfaceIP_NoSame_LocationServerIPAddress {
            get {
                return ResourceManager.GetString("Constrain_SubAirInterfaceIP_NoSame_LocationServerIPAddress", resourceCulture);
            }
        }
        
        public static string Constrain_SubAirInterfaceIP_NoSame_PeerIP {
            get {
                return ResourceManager.GetString("Constrain_SubAirInterfaceIP_NoSame_PeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubAirInterfaceIP_NoSame_ProfileBlueToothDUNPeerIP {
            get {
                return ResourceManager.GetString("Constrain_SubAirInterfaceIP_NoSame_ProfileBlueToothDUNPeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubAirInterfaceIP_NoSame_ProfileBlueToothDUNSubIP {
            get {
                return ResourceManager.GetString("Constrain_SubAirInterfaceIP_NoSame_ProfileBlueToothDUNSubIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubAirInterfaceIP_NoSame_ProfilePeerIP {
            get {
                return ResourceManager.GetString("Constrain_SubAirInterfaceIP_NoSame_ProfilePeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubAirInterfaceIP_NoSame_ProfileSubIP {
            get {
                return ResourceManager.GetString("Constrain_SubAirInterfaceIP_NoSame_ProfileSubIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubAirInterfaceIP_NoSame_SubIP {
            get {
                return ResourceManager.GetString("Constrain_SubAirInterfaceIP_NoSame_SubIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubIP_NoSame_AutomaticRegistrationServerAddressIP {
            get {
                return ResourceManager.GetString("Constrain_SubIP_NoSame_AutomaticRegistrationServerAddressIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubIP_NoSame_LocationServerIPAddress {
            get {
                return ResourceManager.GetString("Constrain_SubIP_NoSame_LocationServerIPAddress", resourceCulture);
            }
        }
        
        public static string Constrain_SubIP_NoSame_PeerIP {
            get {
                return ResourceManager.GetString("Constrain_SubIP_NoSame_PeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubIP_NoSame_PeerIPLink2 {
            get {
                return ResourceManager.GetString("Constrain_SubIP_NoSame_PeerIPLink2", resourceCulture);
            }
        }
        
        public static string Constrain_SubIP_NoSame_ProfilePeerIP {
            get {
                return ResourceManager.GetString("Constrain_SubIP_NoSame_ProfilePeerIP", resourceCulture);
            }
        }
        
        public static string Constrain_SubIP_NoSame_SubIPLink2 {
            get {
                return ResourceManager.GetString("Constrain_SubIP_NoSame_SubIPLink2", resourceCulture);
            }
        }
        
        public static string Constrain_SubnetMismatch {
            get {
                return ResourceManager.GetString("Constrain_SubnetMismatch", resourceCulture);
            }
        }
        
        public static string Constrain_SubscriberIP_NoSame_BluetoothPANNetworkBaseAddress {
            get {
                return ResourceManager.GetString("Constrain_SubscriberIP_NoSame_BluetoothPANNetworkBaseAddress", resourceCulture);
            }
        }
        
        public static string Constrain_UserLoginUnitID_CannotAllWhiteSpace {
            get {
                return ResourceManager.GetString("Constrain_UserLoginUnitID_CannotAllWhiteSpace", resourceCulture);
            }
        }
        
        public static string Constrain_UserLoginUnitID_Exceed_User_Login_UnitID_Text_Size {
            get {
                return ResourceManager.GetString("Constrain_UserLoginUnitID_Exceed_User_Login_UnitID_Text_Size", resourceCulture);
            }
        }
        
        public static string Constrain_UserLoginUnitID_FormatError {
            get {
                return ResourceManager.GetString("Constrain_UserLoginUnitID_FormatError", resourceCulture);
            }
        }
        
        public static string Constrain_UserName_InvalidChars {
            get {
                return ResourceManager.GetString("Constrain_UserName_InvalidChars", resourceCulture);
            }
        }
        
        public static string Constrain_UserName_OverChars {
            get {
                return ResourceManager.GetString("Constrain_UserName_OverChars", resourceCulture);
            }
        }
        
        public static string Constrain_UserPin_FormatError {
            get {
                return ResourceManager.GetString("Constrain_UserPin_FormatError", resourceCulture);
            }
        }
        
        public static string Constrain_UserPin_OverChars {
            get {
                return ResourceManager.GetString("Constrain_UserPin_OverChars", resourceCulture);
            }
        }
        
        public static string ContextMenu_AddGroup {
            get {
                return ResourceManager.GetString("ContextMenu_AddGroup", resourceCulture);
            }
        }
        
        public static string Control_Channels {
            get {
                return ResourceManager.GetString("Control_Channels", resourceCulture);
            }
        }
        
        public static string CONTROLHEADMISSING {
            get {
                return ResourceManager.GetString("CONTROLHEADMISSING", resourceCulture);
            }
        }
        
        public static string Conventional_System_Test {
            get {
                return ResourceManager.GetString("Conventional_System_Test", resourceCulture);
            }
        }
        
        public static string Conventional_Tactical_Rekey {
            get {
                return ResourceManager.GetString("Conventional_Tactical_Rekey", resourceCulture);
            }
        }
        
        public static string Conventional_Voting_Scan {
            get {
                return ResourceManager.GetString("Conventional_Voting_Scan", resourceCulture);
            }
        }
        
        public static string Copy_Id {
            get {
                return ResourceManager.GetString("Copy_Id", resourceCulture);
            }
        }
        
        public static string Copy_of {
            get {
                return ResourceManager.GetString("Copy_of", resourceCulture);
            }
        }
        
        public static string Copy_Sys_Key_Permissions {
            get {
                return ResourceManager.GetString("Copy_Sys_Key_Permissions", resourceCulture);
            }
        }
        
        public static string Copy_Tooltip {
            get {
                return ResourceManager.GetString("Copy_Tooltip", resourceCulture);
            }
        }
        
        public static string Copyright_2008_2016_Pritatro_Solutions_Incorporated {
            get {
                return ResourceManager.GetString("Copyright_2008_2016_Pritatro_Solutions_Incorporated", resourceCulture);
            }
        }
        
        public static string Copyright_ID {
            get {
                return ResourceManager.GetString("Copyright_ID", resourceCulture);
            }
        }
        
        public static string CopySetFrom_Reject_Notification {
            get {
                return ResourceManager.GetString("CopySetFrom_Reject_Notification", resourceCulture);
            }
        }
        
        public static string CopySetFrom_Reject_Notification_NoAcceptSet {
            get {
                return ResourceManager.GetString("CopySetFrom_Reject_Notification_NoAcceptSet", resourceCulture);
            }
        }
        
        public static string Could_Not_Add_Member_To_Role {
            get {
                return ResourceManager.GetString("Could_Not_Add_Member_To_Role", resourceCulture);
            }
        }
        
        public static string Could_not_add_role_to_store {
            get {
                return ResourceManager.GetString("Could_not_add_role_to_store", resourceCulture);
            }
        }
        
        public static string Could_not_delete_SystemKeyRolePermission {
            get {
                return ResourceManager.GetString("Could_not_delete_SystemKeyRolePermission", resourceCulture);
            }
        }
        
        public static string Could_Not_Process_Request {
            get {
                return ResourceManager.GetString("Could_Not_Process_Request", resourceCulture);
            }
        }
        
        public static string Could_not_Remove_membership {
            get {
                return ResourceManager.GetString("Could_not_Remove_membership", resourceCulture);
            }
        }
        
        public static string Could_not_retrieve_machines {
            get {
                return ResourceManager.GetString("Could_not_retrieve_machines", resourceCulture);
            }
        }
        
        public static string Could_not_retrieve_members {
            get {
                return ResourceManager.GetString("Could_not_retrieve_members", resourceCulture);
            }
        }
        
        public static string Could_not_retrieve_users {
            get {
                return ResourceManager.GetString("Could_not_retrieve_users", resourceCulture);
            }
        }
        
        public static string Could_not_unlock_user {
            get {
                return ResourceManager.GetString("Could_not_unlock_user", resourceCulture);
            }
        }
        
        public static string Could_not_update_Role_Permission {
            get {
                return ResourceManager.GetString("Could_not_update_Role_Permission", resourceCulture);
            }
        }
        
        public static string CountFeatures {
            get {
                return ResourceManager.GetString("CountFeatures", resourceCulture);
            }
        }
        
        public static string Coverage_Type {
            get {
                return ResourceManager.GetString("Coverage_Type", resourceCulture);
            }
        }
        
        public static string CPFILEMISSING {
            get {
                return ResourceManager.GetString("CPFILEMISSING", resourceCulture);
            }
        }
        
        public static string CPS_About_Title {
            get {
                return ResourceManager.GetString("CPS_About_Title", resourceCulture);
            }
        }
        
        public static string CPS_File_Does_Not_Exist {
            get {
                return ResourceManager.GetString("CPS_File_Does_Not_Exist", resourceCulture);
            }
        }
        
        public static string CPS_Generic_Error {
            get {
                return ResourceManager.GetString("CPS_Generic_Error", resourceCulture);
            }
        }
        
        public static string CPS_Language_Change_Notification {
            get {
                return ResourceManager.GetString("CPS_Language_Change_Notification", resourceCulture);
            }
        }
        
        public static string CPS_Main_Title {
            get {
                return ResourceManager.GetString("CPS_Main_Title", resourceCulture);
            }
        }
        
        public static string CPS_MainTitle {
            get {
                return ResourceManager.GetString("CPS_MainTitle", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Device {
            get {
                return ResourceManager.GetString("CPS_Menu_Device", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Device_Clone {
            get {
                return ResourceManager.GetString("CPS_Menu_Device_Clone", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Device_Read {
            get {
                return ResourceManager.GetString("CPS_Menu_Device_Read", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Device_Update {
            get {
                return ResourceManager.GetString("CPS_Menu_Device_Update", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Device_Write {
            get {
                return ResourceManager.GetString("CPS_Menu_Device_Write", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Edit {
            get {
                return ResourceManager.GetString("CPS_Menu_Edit", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Edit_Firmware {
            get {
                return ResourceManager.GetString("CPS_Menu_Edit_Firmware", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Edit_IP_System_Settings {
            get {
                return ResourceManager.GetString("CPS_Menu_Edit_IP_System_Settings", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Edit_Language_Packs {
            get {
                return ResourceManager.GetString("CPS_Menu_Edit_Language_Packs", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Edit_OTAP_Keys {
            get {
                return ResourceManager.GetString("CPS_Menu_Edit_OTAP_Keys", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Edit_Privacy_Keys {
            get {
                return ResourceManager.GetString("CPS_Menu_Edit_Privacy_Keys", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Edit_RAS_Keys {
            get {
                return ResourceManager.GetString("CPS_Menu_Edit_RAS_Keys", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Edit_Symmetric_Keys {
            get {
                return ResourceManager.GetString("CPS_Menu_Edit_Symmetric_Keys", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Edit_Text_To_Speech {
            get {
                return ResourceManager.GetString("CPS_Menu_Edit_Text_To_Speech", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Edit_Voice_Announcements {
            get {
                return ResourceManager.GetString("CPS_Menu_Edit_Voice_Announcements", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Features {
            get {
                return ResourceManager.GetString("CPS_Menu_Features", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Features_Application_Licenses {
            get {
                return ResourceManager.GetString("CPS_Menu_Features_Application_Licenses", resourceCulture);
            }
        }
        
        public static string CPS_Menu_Features_Radio_Licenses {
            get {
                return ResourceManager.GetString("CPS_Menu_Features_Radio_Licenses", resourceCulture);
            }
        }
    }
}
