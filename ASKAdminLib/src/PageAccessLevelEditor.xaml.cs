using System.Collections.Generic;
using System.Windows.Controls;
using ASK.Core;
using ASKAdminLib.ClassValidations;
using ASKAdminLib.Controls;
using RM = Pritatro.CommonCPS.ResourceRepository.Resources;

namespace ASKAdminLib
{
    /// <summary>
    /// Interaction logic for PageAccessLevelEditor.xaml: the access level of the system key being edited.
    /// It is one of the two unlimited levels or, for a key that has its own limited level, that level
    /// with the value ranges of its codeplug fields.
    /// </summary>
    public partial class PageAccessLevelEditor : Page
    {
        private AccessRecord m_AccessRecord;
        private List<UCRangeField> m_RangeFields = new List<UCRangeField>();
        private HashSet<UCRangeField> m_InvalidRangeFields = new HashSet<UCRangeField>();

        public PageAccessLevelEditor(IDeviceAccessLevel deviceAccessLevel, AccessRecord accessRecord)
        {
            InitializeComponent();
            m_AccessRecord = accessRecord;

            if (accessRecord.GetKeyAccessLevelType() == KeyAccessLevelType.kNergal)
            {
                cmbAccessLevel.SelectedIndex = (int)AccessLevelSelectionIndex.Unlimited;
            }
            else if (accessRecord.GetKeyAccessLevelType() == KeyAccessLevelType.kFullWriteProtect)
            {
                cmbAccessLevel.SelectedIndex = (int)AccessLevelSelectionIndex.UnlimitedNoWriteProted;
            }
            else
            {
                cmbAccessLevel.SelectedIndex = (int)AccessLevelSelectionIndex.Limited;
            }
            // Only a key's own limited level can be limited again; the two unlimited levels are shared.
            cmbItemLimited.IsEnabled = (cmbAccessLevel.SelectedIndex == (int)AccessLevelSelectionIndex.Limited);

            // The range limit is shared by all range fields, so it starts from the ranges of this level.
            RangeValidationRule.ListOfAddButtons.Clear();
            RangeValidationRule.CurrentTotalRangesCount = 0;
            foreach (FieldValueRangeRecSet rangeSet in accessRecord.FieldValueRanges)
            {
                RangeValidationRule.CurrentTotalRangesCount += rangeSet.Count;
                // Unit ID (5) and Site ID (7) ranges count twice for APX, as UCRangeField counts them.
                if ((RangeValidationRule.ProductSelectedIndex == (int)ProductSelectionIndex.APX) && ((rangeSet.FieldID == 5) || (rangeSet.FieldID == 7)))
                {
                    RangeValidationRule.CurrentTotalRangesCount += rangeSet.Count;
                }
            }

            // A level that the attached device holds is shown but not changed.
            bool levelInUse = deviceAccessLevel.checkAttachedDeviceAccessLevel(accessRecord);
            cmbAccessLevel.IsEnabled = !levelInUse;

            foreach (FieldValueRangeRecSet rangeSet in accessRecord.FieldValueRanges)
            {
                UCRangeField rangeField = new UCRangeField();
                rangeField.ParentFieldID = rangeSet.FieldID;
                rangeField.CheckContent = rangeSet.FieldID.ToString();
                rangeField.MyDataGrid.ItemsSource = rangeSet;
                rangeField.MyCheckBox.IsChecked = true;
                rangeField.OnRangeChange += RangeField_OnRangeChange;
                rangeField.OnRangeInvalid += RangeField_OnRangeInvalid;
                rangeField.Initialize();
                rangeField.IsEnabled = !levelInUse;
                m_RangeFields.Add(rangeField);
                permissionsCpgFieldsSection.Children.Add(rangeField);
            }
        }

        /// <summary>
        /// The access level chosen for the key, or null while a checked field holds an invalid range.
        /// </summary>
        public AccessRecord GetAccessRecord()
        {
            switch ((AccessLevelSelectionIndex)cmbAccessLevel.SelectedIndex)
            {
                case AccessLevelSelectionIndex.Unlimited:
                    return SecurityDocument.GetAccessRecord(RM.Unlimited_Access_ID);
                case AccessLevelSelectionIndex.UnlimitedNoWriteProted:
                    return SecurityDocument.GetAccessRecord(RM.Unlimited_Access_Without_Write_Protect_ID);
                default:
                    foreach (UCRangeField rangeField in m_RangeFields)
                    {
                        if ((rangeField.MyCheckBox.IsChecked == true) && rangeField.HasInvalidRow)
                        {
                            rangeField.RaiseLogEvent(OpResult.Error, string.Format(RM.Data_Range_Error, rangeField.CheckContent));
                            return null;
                        }
                    }
                    return m_AccessRecord;
            }
        }

        /// <summary>
        /// The record keeps the ranges of the checked fields; their rows are edited in place.
        /// </summary>
        private void RangeField_OnRangeChange(object sender, RangeChangeEventArgs e)
        {
            m_AccessRecord.FieldValueRanges.Clear();
            foreach (UCRangeField rangeField in m_RangeFields)
            {
                if (rangeField.MyCheckBox.IsChecked == true)
                {
                    m_AccessRecord.FieldValueRanges.Add((FieldValueRangeRecSet)rangeField.MyDataGrid.ItemsSource);
                }
            }
        }

        /// <summary>
        /// Warns once each time a field comes to hold an invalid range.
        /// </summary>
        private void RangeField_OnRangeInvalid(object sender, RangeInvalidEventArgs e)
        {
            UCRangeField rangeField = (UCRangeField)sender;
            if (e.IsInvalid)
            {
                if (m_InvalidRangeFields.Add(rangeField))
                {
                    rangeField.RaiseLogEvent(OpResult.Warning, string.Format(RM.Data_Range_Error, rangeField.CheckContent));
                }
            }
            else
            {
                m_InvalidRangeFields.Remove(rangeField);
            }
        }
    }
}
