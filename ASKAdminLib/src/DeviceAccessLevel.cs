/*
 * Declares shared contracts for the admin library. These are an interface that checks an attached
 * device against a chosen AccessRecord, and enums for operation results, start and end modes,
 * product choice, access-level choice and status messages. The Controls namespace pairs a parent
 * UI control with its label and link child controls and with an AccessElement object, and gives
 * input controls applicable, editable and visible flags.
 */
using ASK.Core;
using System.Windows;
using Pritatro.ZALTALIN.ACP.ASK.BLO;
using ASKAdminLib.AccessLevel;
using AzMan.EntityModel;

namespace ASKAdminLib
{
    public interface IDeviceAccessLevel
    {
        bool checkAttachedDeviceAccessLevel(AccessRecord selectedAccessLevel);
    }
   
    public enum OpResult
    {
        Success,
        Warning,
        Info,
        Error
    }

    public enum StartEndModeType
    {
        Start,
        End
    }

    public enum ProductSelectionIndex
    {
        APX,
        XTS_XTL
    }
    
    /// <summary>
    /// AccessLevelOptionsVisibilityConverter casts its int input to these members by position (0,
    /// 1, 2), so reordering them changes which index shows the options.
    /// </summary>
    public enum AccessLevelSelectionIndex
    {
        Unlimited,
        UnlimitedNoWriteProted,
        Limited
    }

    public enum StatusMsgType
    {
        Error,
        Warning,
        Info
    }
    public enum eAcpColorScheme
    {
        SilverSkin
    }

    namespace Controls
    {
        public interface IAclUIChildCtrlBase
        {
            IAclUIParentCtrlBase MyParentCtrl { get; set; }
        }

        public interface IAclUIParentCtrlBase
        {
            IAclUIChildCtrlBase MyLabelCtrl { get; set; }

            IAclUIChildCtrlBase MyLinkCtrl { get; set; }

            AccessElement MyBLObject { get; set; }
        }

        //Interfaces specialized for the Admin input/link controls:
        public interface IAclUICtrlBase
        {
            bool IsAclApplicable { get; set; }
            bool IsAclEditable { get; set; }

            bool IsAclVisible { get; set; }
        }
    }

    /// <summary>
    /// KeyProgrammingEventArgs is not declared in this file.
    /// </summary>
    public delegate void KeyProgrammingModeChangedEventHandler(object sender, KeyProgrammingEventArgs e);
}
