using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ASK.Core;
using System.Threading;
using ASKAdminLib.ClassValidations;
using Pritatro.CommonCPS.ResourceRepository;
using RM = Pritatro.CommonCPS.ResourceRepository.Resources;

namespace ASKAdminLib.Controls
{
    /// <summary>
    /// Control located in the extended attributes for a field.
    /// It lets the user add, edit and remove the value ranges of the field in a datagrid
    /// </summary>
    public partial class UCRangeField : UserControl
    {
        private FieldValueRangeRecSet myRanges;
        /// <summary>
        /// Row count as last seen. When myRanges.Count exceeds it, the grid has added a row. After
        /// Delete, the difference shows how far to lower the shared total.
        /// </summary>
        private int TotalRangesCount;
        private bool IsRowEnding = false;
        private bool IsNewRow = false;
        private bool IsAddButtonClicked = false;
        private ushort m_ParentFieldID;
        /// <summary>
        /// Fields owned by these IDs count twice against the limit when ProductSelectedIndex is 0.
        /// </summary>
        private const ushort UnitIDFieldOwnerID = 5;
        private const ushort SiteIDFieldOwnerID = 7;
        private bool IsPageLoaded;
        private bool IsRowEditing = false;
        private bool IsValidRow = true;
        private bool IsTabPressed = false;
        private bool IsEnterPressed = false;
        private bool IsRemove;
        private int EditedColumnIndex;
        /// <summary>
        /// -1 means no row is in edit.
        /// </summary>
        private int EditingRowIndex = -1;
        /// <summary>
        /// Values of the row in edit before its first cell changed, restored by CancelChanges.
        /// </summary>
        private uint? EditingRangeOldMinimum = null;
        private uint? EditingRangeOldMaximum = null;
        /// <summary>
        /// Element that had keyboard focus when editing began or when the grid lost focus. Moving
        /// focus on from it ends the edit.
        /// </summary>
        private System.Windows.UIElement elementWithOldFocus = null;
        private SolidColorBrush m_CurrentCheckFontBrush = new SolidColorBrush();
        private MessageBoxOptions m_mbOptions = new MessageBoxOptions();
        /// <summary>
        /// Event used to communicate any change in ranges
        /// </summary>
        public event RangeChangeHandler OnRangeChange;
        /// <summary>
        /// Event used to communicate if the dialog has invalid ranges
        /// or not
        /// </summary>
        public event RangeInvalidHandler OnRangeInvalid;

        /// <summary>
        /// Routed event used to log the results of the control operations
        /// </summary>
        public static readonly RoutedEvent LogEvent = EventManager.RegisterRoutedEvent("Log", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UCRangeField));

        public UCRangeField()
        {
            try
            {
                SetDialogCulture();
                this.InitializeComponent();
                SetControlsState();
                dgRanges.IsEnabled = false;
                RangeValidationRule.IsValidRow = true;
                IsValidRow = true;
                EditingRowIndex = -1;
                // The cast throws if the foreground is not a SolidColorBrush. The catch then logs
                // RM.Data_Range_Error.
                CurrentCheckFontBrush = (SolidColorBrush)chkField.Foreground;
                // Registers this panel's Add button, together with its checkbox and count box, in
                // the shared list used by EnableOrDisableAdd.
                System.Collections.Generic.Dictionary<CheckBox, TextBox> AssociatedControls = new System.Collections.Generic.Dictionary<CheckBox, TextBox>();
                AssociatedControls.Add(chkField, NoOfRangesToAdd);
                RangeValidationRule.ListOfAddButtons.Add(Add, AssociatedControls);
            }
            catch
            {
                RaiseLogEvent(OpResult.Error, RM.Data_Range_Error);
            }
        }

        public CheckBox MyCheckBox
        {
            set { chkField = value; }
            get { return chkField; }
        }

        /// <summary>
        /// Get and Set the Current Brush used to display the content of the label
        /// </summary>
        public System.Windows.Media.SolidColorBrush CurrentCheckFontBrush
        {
            get { return m_CurrentCheckFontBrush; }
            set { m_CurrentCheckFontBrush = value; }
        }

        /// <summary>
        /// Get and Set the DataGrid to be used by this control
        /// </summary>
        public DataGrid MyDataGrid
        {
            set { dgRanges = value; }
            get { return dgRanges; }
        }
        /// <summary>
        /// Get and Set the content to be displayed in the label
        /// </summary>
        public string CheckContent
        {
            set { lblFld.Content = value; }
            get { return lblFld.Content.ToString(); }
        }
        /// <summary>
        /// Get and Set the parent field ID
        /// </summary>
        public ushort ParentFieldID
        {
            set { m_ParentFieldID = value; }
            get { return m_ParentFieldID; }
        }

        /// <summary>
        /// Get a read only propery indicating if there are any invalid ranges available
        /// </summary>
        public bool HasInvalidRow
        {
            get
            {
                bool IsDataValid = true;
                // Reading this property can end a pending row edit, because CommitData moves
                // keyboard focus away from the edited cell.
                this.CommitData();
                if (myRanges != null)
                {
                    foreach (AccessFieldValueRange Range in myRanges)
                    {
                        if (!Range.IsValid)
                        {
                            IsDataValid = false;
                            break;
                        }
                    }
                }

                return !IsDataValid;
            }
        }

        /// <summary>
        /// Enable or disable the Add buttons based on the defined maximums
        /// </summary>
        public static void EnableOrDisableAdd()
        {
            // This method walks the Add button of every panel registered in its constructor.
            // Reaching or leaving the shared limit of 200 therefore updates all panels, not only
            // the one that changed the count.
            foreach (var AddButton in RangeValidationRule.ListOfAddButtons)
            {
                Button AddButtonObject = AddButton.Key;
                foreach (var CheckAndTextPair in AddButton.Value)
                {
                    CheckBox chk = CheckAndTextPair.Key;
                    TextBox txt = CheckAndTextPair.Value;
                    if ((RangeValidationRule.CurrentTotalRangesCount < RangeValidationRule.MaxPool) && chk.IsChecked == true)
                    {
                        AddButtonObject.IsEnabled = true;
                        txt.IsEnabled = true;
                    }
                    else
                    {
                        AddButtonObject.IsEnabled = false;
                        txt.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Called to ask user control to commit data change
        /// </summary>
        public void CommitData()
        {
            // Moving focus onward from the element that held it when editing began lets the grid
            // leave edit mode. The stored element is then cleared, so this happens once per edit.
            if (IsRowEditing && (elementWithOldFocus != null))
            {
                System.Windows.Input.TraversalRequest tRequest = new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next);
                elementWithOldFocus.MoveFocus(tRequest);
                elementWithOldFocus = null;
            }
        }

        /// <summary>
        /// Enable or Disable buttons Add or Remove
        /// </summary>
        private void EnableControls()
        {
            try
            {
                SetControlsState();
                // When the edit ended with Enter, the grid's own Enter handling is left to place
                // focus.
                if (!IsEnterPressed)
                {
                    if (elementWithOldFocus != null)
                    {
                        System.Windows.Input.TraversalRequest tRequest = new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next);
                        elementWithOldFocus.MoveFocus(tRequest);
                        elementWithOldFocus = null;
                    }
                }
                // Every per-edit flag returns to its idle state, with -1 meaning that no row is in
                // edit. This runs after each commit, cancel or removal.
                IsAddButtonClicked = false;
                IsRowEnding = false;
                IsNewRow = false;
                IsRowEditing = false;
                RangeValidationRule.IsValidRow = true;
                IsTabPressed = false;
                IsEnterPressed = false;
                EditingRowIndex = -1;
                dgRanges.Focus();
            }
            catch { }
        }

        private void SetControlsState()
        {
            // The limit of 200 is shared by all panels through
            // RangeValidationRule.CurrentTotalRangesCount. The count box holds "0" whenever Add is
            // disabled and is raised to "1" when Add becomes enabled, so a click never asks for
            // zero rows.
            if ((chkField.IsChecked == true) && (RangeValidationRule.CurrentTotalRangesCount < RangeValidationRule.MaxPool))
            {
                Add.IsEnabled = true;
                NoOfRangesToAdd.IsEnabled = true;
                if (NoOfRangesToAdd.Text == "0")
                {
                    NoOfRangesToAdd.Text = "1";
                }
            }
            else
            {
                Add.IsEnabled = false;
                NoOfRangesToAdd.IsEnabled = false;
                NoOfRangesToAdd.Text = "0";
            }
            if ((chkField.IsChecked == true) && (myRanges != null) && (myRanges.Count > 0))
            {
                Remove.IsEnabled = true;
                RemoveAll.IsEnabled = true;
            }
            else
            {
                Remove.IsEnabled = false;
                RemoveAll.IsEnabled = false;
            }
        }

        /// <summary>
        /// Delete Selected cells
        /// </summary>
        private int DeleteSelectedCells()
        {
            int DeletedRowsCount = 0;
            try
            {
                // A row is removed only when both its Minimum and Maximum cells are selected. The
                // first cell of a row stores 1 and the second raises it to 2. With fewer than two
                // selected cells nothing is deleted. The new-item placeholder and unset items are
                // skipped.
                if (dgRanges.SelectedCells.Count >= 2)
                {
                    Dictionary<object, int> SelectedRows = new Dictionary<object, int>();
                    foreach (DataGridCellInfo oCellInfo in dgRanges.SelectedCells)
                    {
                        if ((oCellInfo.Item != CollectionView.NewItemPlaceholder) && (oCellInfo.Item != DependencyProperty.UnsetValue))
                        {
                            if (SelectedRows.ContainsKey(oCellInfo.Item))
                            {
                                SelectedRows[oCellInfo.Item] = 2;
                            }
                            else
                            {
                                SelectedRows.Add(oCellInfo.Item, 1);
                            }
                        }
                    }
                    foreach (var SelectedRow in SelectedRows)
                    {
                        if (SelectedRow.Value == 2)
                        {
                            AccessFieldValueRange CurrentRow = (AccessFieldValueRange)SelectedRow.Key;
                            if (myRanges.Remove(CurrentRow))
                            {
                                DeletedRowsCount++;
                            }
                        }
                    }
                }
            }
            catch { }
            return DeletedRowsCount;
        }

        /// <summary>
        /// Fix the display sorting of the datagrid
        /// </summary>
        private void RefreshDataGrid()
        {
            try
            {
                if (!IsRowEditing)
                {
                    // Sorting is cleared so the rows show in collection order. EditTheCell and
                    // CancelChanges address a row by the same index in myRanges and in the grid's
                    // Items, and the two only agree without a sort. This step is skipped while a
                    // row is in edit.
                    this.dgRanges.Items.SortDescriptions.Clear();
                    this.dgRanges.Items.Refresh();
                    dgRanges.CurrentColumn = dgRanges.Columns[0];
                }
            }
            catch { }
        }

        /// <summary>
        /// Move focus to the cell located in RowIndex passing ColumnIndex
        /// </summary>
        /// <param name="RowIndex">zero based index of the row</param>
        /// <param name="ColumnIndex">zero based index of the column</param>
        private void EditTheCell(int RowIndex, int ColumnIndex)
        {
            try
            {
                // Indices at or past the end of the collection are ignored. A negative index
                // throws and is swallowed below.
                if (RowIndex < myRanges.Count)
                {
                    // Scrolling first brings the row into view, so its cells exist before
                    // BeginEdit is called.
                    dgRanges.ScrollIntoView(myRanges[RowIndex], dgRanges.Columns[ColumnIndex]);
                    dgRanges.CurrentCell = new DataGridCellInfo(dgRanges.Items[RowIndex], dgRanges.Columns[ColumnIndex]);
                    dgRanges.BeginEdit();
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds No of rows to the DataGrid
        /// </summary>
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clamps the requested number first so that the shared total stays within 200.
                UpdateAvailableRangesToAdd();
                if (Int32.Parse(NoOfRangesToAdd.Text) > 0)
                {
                    // Captured before adding, so editing starts on the first of the new rows.
                    int RowIndex = myRanges.Count;
                    AccessFieldValueRange NewRow = null;
                    for (int count = 0; count < Int32.Parse(NoOfRangesToAdd.Text); count++)
                    {
                        NewRow = new AccessFieldValueRange();
                        myRanges.Add(NewRow);
                    }
                    RefreshDataGrid();
                    TotalRangesCount = myRanges.Count;
                    FixTheRangesCount(Int32.Parse(NoOfRangesToAdd.Text));
                    // Tells CancelChanges that a row was appended by this button and is dropped
                    // again if the edit is cancelled.
                    IsAddButtonClicked = true;
                    EditTheCell(RowIndex, 0);
                    OnRangeChange(this, new RangeChangeEventArgs(true));
                }
            }
            catch { }
        }

        private void dgRanges_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            try
            {
                // The collection, the row index and the new-row flag are handed to the row
                // validation rule through its static members. They are set here, before the row's
                // validation rule is evaluated on commit.
                myRanges = (FieldValueRangeRecSet)dgRanges.Items.SourceCollection;
                TotalRangesCount = myRanges.Count;
                IsRowEnding = true;
                RangeValidationRule.CurrentDataGridRanges = myRanges;
                RangeValidationRule.IsNewRow = IsNewRow;
                AccessFieldValueRange RowBeingValidated = (AccessFieldValueRange)(e.Row.Item);
                RangeValidationRule.CurrentDataGridRowIndex = myRanges.IndexOf(RowBeingValidated);
                RowBeingValidated.FieldID = m_ParentFieldID;
                // IndexOf returns -1 when the row is not in the collection, and the last index is
                // used instead.
                if (RangeValidationRule.CurrentDataGridRowIndex < 0)
                {
                    RangeValidationRule.CurrentDataGridRowIndex = myRanges.Count - 1;//The new row for sure, as technically the datagrid contains one free row for user to enter the data
                }
            }
            catch { }
        }

        private void dgRanges_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                // More items than last counted means the grid's new-item row became a real row
                // when editing began. The row is charged against the shared limit once here.
                // TotalRangesCount is then updated so later cells of the same row are not charged
                // again. At 200 the edit is refused.
                if (myRanges.Count > TotalRangesCount)
                {
                    //confirmed New ROW
                    if (RangeValidationRule.CurrentTotalRangesCount >= RangeValidationRule.MaxPool)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        FixTheRangesCount(1);// increment the current total range count
                        IsNewRow = true;
                        TotalRangesCount = myRanges.Count;
                    }
                }
                if (true != e.Cancel)
                {
                    // Old values are captured only on the first cell edited in a row. This lets
                    // CancelChanges restore what the row held before any of its cells changed.
                    if (!IsRowEditing)
                    {
                        AccessFieldValueRange RowBeingValidated = (AccessFieldValueRange)(e.Row.Item);
                        EditingRowIndex = myRanges.IndexOf(RowBeingValidated);
                        EditingRangeOldMaximum = RowBeingValidated.Maximum;
                        EditingRangeOldMinimum = RowBeingValidated.Minimum;
                    }
                    SetControlsState();
                    IsRowEditing = true;
                    IsTabPressed = false;
                    // The column is told apart by its header text. The Minimum column header must
                    // therefore keep the value of RM.Minimum_ID, or every edit is taken as the
                    // Maximum column.
                    if (e.Column.Header.ToString() == RM.Minimum_ID)
                    {
                        EditedColumnIndex = 0;
                    }
                    else
                    {
                        EditedColumnIndex = 1;
                    }
                }
                // The focused element is remembered so CommitData and EnableControls can later
                // move focus on from it. This runs even when the edit was refused.
                elementWithOldFocus = System.Windows.Input.Keyboard.FocusedElement as UIElement;
            }
            catch { }
        }

        /// <summary>
        /// Clear the edit mode on the datagrid, commit invalid edits and cancel the 
        /// editing state of the datagrid
        /// </summary>
        /// <returns>Returns true if a new row is being edited else false</returns>
        public bool ClearTheEditStateOfDataGrid()
        {
            bool bWasNewRow = false;
            try
            {
                if (IsRowEditing)
                {
                    bWasNewRow = IsNewRow;
                    // Selected cells are copied first, because moving to the edited cell and
                    // cancelling change the selection. They are put back only during Remove, so it
                    // can still delete the cells the user picked.
                    DataGridCellInfo[] SelectedCells = new DataGridCellInfo[dgRanges.SelectedCells.Count];
                    dgRanges.SelectedCells.CopyTo(SelectedCells, 0);
                    dgRanges.Focus();
                    dgRanges.SelectedIndex = EditingRowIndex;

                    EditTheCell(EditingRowIndex, EditedColumnIndex);
                    CancelChanges();
                    //now we are replacing the old selected cells 
                    if (IsRemove)
                    {
                        for (int x = 0; x < SelectedCells.Length; x++)
                        {
                            if (!dgRanges.SelectedCells.Contains(SelectedCells[x]))
                            {
                                dgRanges.SelectedCells.Add(SelectedCells[x]);
                            }
                        }
                    }
                }
            }
            catch { }
            return bWasNewRow;
        }
        /// <summary>
        /// Removes a range(s) defined by the selected cell(s) of the datagrid ranges
        /// from the datasource with the datagrid. This is the Remove button on
        /// user control
        /// </summary>
        private void ButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IsRemove = true;
                OnRangeChange(this, new RangeChangeEventArgs(true));
                int DeletedRows = DeleteSelectedCells();
                FixTheRangesCount(-DeletedRows);
                // When nothing was removed, the controls and the grid are left as they are.
                if (DeletedRows != 0)
                {
                    EnableControls();
                    HandleGUIUpdates();
                    RefreshDataGrid();
                    TotalRangesCount = myRanges.Count;
                    dgRanges.SelectedIndex = -1;
                }
                IsRemove = false;
            }
            catch { }
        }

        /// <summary>
        /// Remove all the ranges from the datagrid, clear the datasource of all the ranges associated
        /// with this range validation - asking user to confirm it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (System.Windows.MessageBox.Show(RM.Are_you_sure_you_want_remove_all_Ranges, RM.Field_Data_Range_Deletion_Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes, m_mbOptions) == MessageBoxResult.Yes)
                {
                    // The shared total is lowered before the set is cleared, because the amount is
                    // taken from the set's count.
                    FixTheRangesCount(-myRanges.Count);
                    TotalRangesCount = 0;
                    myRanges.Clear();
                    OnRangeChange(this, new RangeChangeEventArgs(true));
                    EnableControls();
                    HandleGUIUpdates();
                    RefreshDataGrid();
                    dgRanges.SelectedIndex = -1;
                }
            }
            catch { }
        }
        /// <summary>
        /// Restrict the keys pressed to what is allowed only
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgRanges_KeyDown(object sender, KeyEventArgs e)
        {
            KeyConverter kc = new KeyConverter();
            // A key passes when its name begins with a digit and no modifier is held, or when it
            // is a keypad digit or one of the listed editing and navigation keys. Every other key
            // is marked handled and never reaches the cell or the count box. Shift on its own
            // passes, but Shift with a top-row digit does not.
            if (((char.IsNumber(kc.ConvertToString(e.Key)[0])) && (Keyboard.Modifiers == ModifierKeys.None)) ||
                (
                     (e.Key == Key.NumPad0) ||
                     (e.Key == Key.NumPad1) ||
                     (e.Key == Key.NumPad2) ||
                     (e.Key == Key.NumPad3) ||
                     (e.Key == Key.NumPad4) ||
                     (e.Key == Key.NumPad5) ||
                     (e.Key == Key.NumPad6) ||
                     (e.Key == Key.NumPad7) ||
                     (e.Key == Key.NumPad8) ||
                     (e.Key == Key.NumPad9) ||
                     (e.Key == Key.Return) ||
                     (e.Key == Key.Tab) ||
                     (e.Key == Key.LeftShift) ||
                     (e.Key == Key.RightShift) ||
                     (e.Key == Key.Back) ||
                     (e.Key == Key.Delete) ||
                     (e.Key == Key.Escape) ||
                     (e.Key == Key.Down) ||
                     (e.Key == Key.Up) ||
                     (e.Key == Key.Left) ||
                     (e.Key == Key.Right) ||
                     (e.Key == Key.Home) ||
                     (e.Key == Key.End)
                )
                )
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// enables or disables the add and remove buttons based on the checked
        /// or unchecked state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkField_CheckUncheck(object sender, RoutedEventArgs e)
        {
            try
            {
                elementWithOldFocus = null;
                if (chkField.IsChecked == true)
                {
                    this.EnableControls();
                    dgRanges.IsEnabled = true;
                }
                else
                {
                    try
                    {
                        dgRanges.IsEnabled = false;
                    }
                    catch { }
                    this.SetControlsState();
                }
                HandleGUIUpdates();
            }
            catch { }
        }

        /// <summary>
        /// Called when datagrid lost focus, at that time we need to check
        /// if the datagrid selected current cell is the last column and we are in row edit mode
        /// and the tab key is pressed, the focus should get back to the datagrid.
        /// </summary>        
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgRanges_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                elementWithOldFocus = System.Windows.Input.Keyboard.FocusedElement as UIElement;
                DataGridCellInfo oInfo = dgRanges.CurrentCell;
                // Tab from the Maximum column of a row that failed validation brings focus back to
                // the grid. The row is committed again there so its validation reruns.
                if ((oInfo.Column != null) && (IsRowEditing) && (!IsRowEnding) && (!IsValidRow) && (IsTabPressed))
                {
                    if (chkField.IsChecked == true)
                    {
                        if (dgRanges.CurrentCell.Column.Header == dgRanges.Columns[1].Header)
                        {
                            dgRanges.Focus();
                            dgRanges.CommitEdit(DataGridEditingUnit.Row, true);
                            IsTabPressed = false;

                        }
                    }
                }
            }
            catch { }
            // This runs even if the block above throws.
            HandleValidationResults();

        }
        /// <summary>
        /// Handle validation results by updating the indicator mode for GUI
        /// and enabling the buttons if valid
        /// </summary>
        private void HandleValidationResults()
        {
            try
            {
                // Results are taken once per row commit. IsRowEnding is set in RowEditEnding and
                // cleared here, so later GotFocus, LostFocus or Sorting calls do nothing.
                if (IsRowEnding)
                {
                    IsRowEnding = false;
                    IsValidRow = RangeValidationRule.IsValidRow;
                    EditingRowIndex = RangeValidationRule.CurrentDataGridRowIndex;
                    if ((RangeValidationRule.IsValidRow) && (RangeValidationRule.IsRefreshGrid))
                    {
                        // Indices are removed from last to first. Each removal then leaves lower
                        // indices pointing at the same rows, given that the list is in ascending
                        // order.
                        for (int x = RangeValidationRule.RowsToBeRemoved.Count - 1; x >= 0; x--)
                        {
                            myRanges.RemoveAt(RangeValidationRule.RowsToBeRemoved[x]);
                        }
                        RangeValidationRule.IsRefreshGrid = false;
                        FixTheRangesCount(-RangeValidationRule.RowsToBeRemoved.Count);
                        RangeValidationRule.RowsToBeRemoved.Clear();
                        TotalRangesCount = myRanges.Count;
                    }
                    EnableControls();
                    RefreshDataGrid();
                    HandleGUIUpdates();
                }
            }
            catch{}
        }

        /// <summary>
        /// Handles the Gui updates based on validation results
        /// </summary>
        private void HandleGUIUpdates()
        {
            try
            {
                // Does nothing until Initialize has completed once.
                if (IsPageLoaded)
                {
                    // While the label is red the stored brush is kept, so the label returns to it
                    // once the ranges are valid. Otherwise the stored brush is reset to black.
                    if (lblFld.Foreground != Brushes.Red)
                    {
                        CurrentCheckFontBrush = Brushes.Black;
                    }
                    // Only a checked field is marked invalid. An unchecked field shows normal
                    // weight even when it holds invalid ranges.
                    if (HasInvalidRow && (chkField.IsChecked == true))
                    {
                        chkField.FontWeight = FontWeights.Bold;
                        lblFld.Foreground = Brushes.Red;
                        chkField.BorderBrush = Brushes.Red;
                    }
                    else
                    {
                        lblFld.Foreground = CurrentCheckFontBrush;
                        if ((myRanges != null) && (myRanges.Count > 0))
                        {
                            if (chkField.IsChecked == true)
                            {
                                chkField.FontWeight = FontWeights.Bold;
                            }
                            else
                            {
                                chkField.FontWeight = FontWeights.Normal;
                            }
                        }
                        else
                        {
                            chkField.FontWeight = FontWeights.Normal;
                        }
                        chkField.BorderBrush = Brushes.Navy;
                    }
                    OnRangeInvalid(this, new RangeInvalidEventArgs(HasInvalidRow));
                }
            }
            catch { }
        }

        /// <summary>
        /// Set the language of the datagrid and the control globally
        /// </summary>
        void SetDialogCulture()
        {
            try
            {
                if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
                {
                    this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                    m_mbOptions = MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
                }
                else
                {
                    this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                    m_mbOptions = MessageBoxOptions.None;
                }
            }
            catch { }
        }

        /// <summary>
        /// Cancel the edit of the current row and restore its previous values
        /// </summary>
        private void CancelChanges()
        {
            try
            {
                if (IsAddButtonClicked)//removing the new row
                {
                    myRanges.RemoveAt(myRanges.Count - 1);
                    FixTheRangesCount(-1);
                }
                // Undoes the charge made in dgRanges_BeginningEdit for a row created from the
                // new-item row. An existing row instead gets back the values captured when editing
                // began.
                if (IsNewRow)
                {
                    FixTheRangesCount(-1);
                    IsNewRow = false;
                }
                else
                {
                    if ((EditingRowIndex >= 0) && ((myRanges.Count - 1) >= EditingRowIndex))
                    {
                        myRanges[EditingRowIndex].Minimum = EditingRangeOldMinimum;
                        myRanges[EditingRowIndex].Maximum = EditingRangeOldMaximum;
                    }
                }
                dgRanges.CurrentColumn = dgRanges.Columns[EditedColumnIndex];
                dgRanges.CancelEdit(DataGridEditingUnit.Row);
                IsValidRow = true;
                TotalRangesCount = myRanges.Count;
                EnableControls();
                HandleGUIUpdates();
                RefreshDataGrid();
            }
            catch { }

        }

        private void dgRanges_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                KeyConverter kc = new KeyConverter();
                // Digits, and Delete or Backspace while a row is in edit, change a value, so a
                // range change is reported.
                if (((char.IsNumber(kc.ConvertToString(e.Key)[0])) && (Keyboard.Modifiers == ModifierKeys.None)) ||
                (
                     (e.Key == Key.NumPad0) ||
                     (e.Key == Key.NumPad1) ||
                     (e.Key == Key.NumPad2) ||
                     (e.Key == Key.NumPad3) ||
                     (e.Key == Key.NumPad4) ||
                     (e.Key == Key.NumPad5) ||
                     (e.Key == Key.NumPad6) ||
                     (e.Key == Key.NumPad7) ||
                     (e.Key == Key.NumPad8) ||
                     (e.Key == Key.NumPad9)
                     ||
                     (IsRowEditing && (e.Key == Key.Delete) && (Keyboard.Modifiers == ModifierKeys.None))
                     ||
                     (IsRowEditing && (e.Key == Key.Back) && (Keyboard.Modifiers == ModifierKeys.None))
                )
                )
                {
                    OnRangeChange(this, new RangeChangeEventArgs(true));
                }

                if ((e.Key == Key.Escape) && (Keyboard.Modifiers == ModifierKeys.None))
                {
                    this.ClearTheEditStateOfDataGrid();
                }

                // While a cell is in edit, Delete erases a character, not the selected rows.
                if (!IsRowEditing && (e.Key == Key.Delete) && (Keyboard.Modifiers == ModifierKeys.None))
                {
                    DeleteSelectedCells();
                    // DeleteSelectedCells does not touch the shared total, so it is corrected here
                    // by the drop from the last known row count. For example, 10 known and 8 left
                    // lowers it by 2, or by 4 where a range counts twice.
                    if (TotalRangesCount != myRanges.Count)
                    {
                        FixTheRangesCount(-(TotalRangesCount - myRanges.Count));
                        TotalRangesCount = myRanges.Count;
                        EnableControls();
                        OnRangeChange(this, new RangeChangeEventArgs(true));
                        HandleGUIUpdates();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Initialize the datagrid source, create an empty source if not exists
        /// </summary>
        public void Initialize()
        {
            try
            {
                // The grid's existing source is reused when it is a FieldValueRangeRecSet. Only
                // otherwise is an empty set for the parent field created and bound. This must run
                // before Add, Remove or editing, since those use myRanges.
                if ((dgRanges.Items != null) && (dgRanges.Items.SourceCollection != null) && (dgRanges.Items.SourceCollection is FieldValueRangeRecSet))
                {
                    myRanges = (FieldValueRangeRecSet)dgRanges.Items.SourceCollection;
                    TotalRangesCount = myRanges.Count;
                }
                else if ((this.dgRanges.ItemsSource != null) && this.dgRanges.ItemsSource is FieldValueRangeRecSet)
                {
                    myRanges = (FieldValueRangeRecSet)this.dgRanges.ItemsSource;
                    TotalRangesCount = myRanges.Count;
                }
                else
                {
                    myRanges = new FieldValueRangeRecSet(m_ParentFieldID);
                    dgRanges.ItemsSource = myRanges;
                    TotalRangesCount = 0;
                }
                if ((chkField.IsChecked == true) && (RangeValidationRule.CurrentTotalRangesCount < RangeValidationRule.MaxPool))
                {
                    NoOfRangesToAdd.Text = "1";
                }
                EnableControls();
                HandleGUIUpdates();
                if (chkField.IsChecked == true)
                {
                    dgRanges.IsEnabled = true;
                }
                else
                {
                    dgRanges.IsEnabled = false;
                }
                // Set last, so the HandleGUIUpdates call above still sees false the first time
                // through.
                IsPageLoaded = true;
            }
            catch { }
        }

        /// <summary>
        /// Prevent sorting during the row editing is in edit mode.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgRanges_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // Sorting is refused while a committed row still awaits its validation result.
            if (IsRowEnding)
            {
                e.Handled = true;
            }
            HandleValidationResults();
        }

        private void dgRanges_GotFocus(object sender, RoutedEventArgs e)
        {
            HandleValidationResults();            
        }
        /// <summary>
        /// Notifies a range change when the checkbox is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkField_Click(object sender, RoutedEventArgs e)
        {
            OnRangeChange(this, new RangeChangeEventArgs(true));
            elementWithOldFocus = null;
        }
        /// <summary>
        /// Right clicking is disabled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgRanges_MouseRightButton(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// In The preview process of keyboard disable the effect of
        /// ctrl+v, space bar and the application key on the datagrid, which in fact enables
        /// context menu to be displayed showing cut/copy/paste options that we
        /// can't handle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgRanges_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+V, the Apps key and Space are swallowed before the grid acts on them.
            if (((e.Key == Key.V) && (Keyboard.Modifiers == ModifierKeys.Control)) || (e.Key == Key.Apps) || (e.Key == Key.Space))
            {
                e.Handled = true;//disable the ctrl+v paste shortcut and the call to show the right click menu
            }
            
            // Records whether the most recent key was Tab or Enter. Any other key clears both
            // flags.
            if (e.Key == Key.Tab)
            {
                IsTabPressed = true;
            }
            else
            {
                IsTabPressed = false;
            }
            if ((e.Key == Key.Return) || (e.Key == Key.Enter))
            {
                IsEnterPressed = true;
            }
            else
            {
                IsEnterPressed = false;
            }
        }
        /// <summary>
        /// When the keys are up it tries to control the maximium text that is available
        /// to be added when the user manually types values into the noOfRangesToAdd textbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NoOfRangesToAdd_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (NoOfRangesToAdd.Text.Trim() != string.Empty)
                {
                    UpdateAvailableRangesToAdd();
                }
            }
            catch { }
        }
        /// <summary>
        /// Adjust the current and total range count based on the input count
        /// </summary>
        /// <param name="Count"></param>
        private void FixTheRangesCount(int Count)
        {
            // The shared total is read before it changes. EnableOrDisableAdd then runs whenever
            // the count was at or over 200 before, or is at or over it after. This way every
            // panel's Add is enabled again once a removal brings the total back under the limit.
            bool IsMaxRangesReached = false;
            if (RangeValidationRule.CurrentTotalRangesCount >= RangeValidationRule.MaxPool)
            {
                IsMaxRangesReached = true;
            }
            // This uses the same weighting as UpdateAvailableRangesToAdd. When
            // ProductSelectedIndex is 0, a range of a Unit or Site ID owner field counts as two,
            // so adding 3 ranges moves the total by 6. Count is negative for removals.
            if (RangeValidationRule.ProductSelectedIndex == 0)
            {
                if ((UnitIDFieldOwnerID == m_ParentFieldID) || (SiteIDFieldOwnerID == m_ParentFieldID))
                {
                    RangeValidationRule.CurrentTotalRangesCount = RangeValidationRule.CurrentTotalRangesCount + (Count * 2);
                }
                else
                {
                    RangeValidationRule.CurrentTotalRangesCount = RangeValidationRule.CurrentTotalRangesCount + Count;
                }
            }
            else
            {
                RangeValidationRule.CurrentTotalRangesCount = RangeValidationRule.CurrentTotalRangesCount + Count;
            }
            if (IsMaxRangesReached || (RangeValidationRule.CurrentTotalRangesCount >= RangeValidationRule.MaxPool))
            {
                EnableOrDisableAdd();
            }
        }
        /// <summary>
        /// Calculate the remaining values to be added and fix the amount of ranges to be
        /// added in multiple situations.
        /// </summary>
        private void UpdateAvailableRangesToAdd()
        {
            // Int32.Parse throws on empty or non-numeric text. Callers either check for empty text
            // first or catch the exception.
            int NewValue = Int32.Parse(NoOfRangesToAdd.Text);
            int ValueAfterAllowToAdd = 0;
            // When ProductSelectedIndex is 0, a range of a Unit or Site ID owner field counts
            // twice. The request is therefore doubled before the check and the clamp is halved.
            // Example: 190 used and 8 requested gives 16 + 190 = 206, which is over 200, so the
            // box becomes (200 - 190) / 2 = 5. In every other case, 195 used and 10 requested
            // gives 205, and the box becomes 200 - 195 = 5.
            if (RangeValidationRule.ProductSelectedIndex == 0)
            {
                if ((UnitIDFieldOwnerID == m_ParentFieldID) || (SiteIDFieldOwnerID == m_ParentFieldID))
                {
                    NewValue = NewValue * 2;
                    ValueAfterAllowToAdd = NewValue + RangeValidationRule.CurrentTotalRangesCount;
                    if (ValueAfterAllowToAdd > RangeValidationRule.MaxPool)
                    {
                        NoOfRangesToAdd.Text = ((RangeValidationRule.MaxPool - RangeValidationRule.CurrentTotalRangesCount) / 2).ToString();
                    }
                }
                else
                {
                    ValueAfterAllowToAdd = NewValue + RangeValidationRule.CurrentTotalRangesCount;
                    if (ValueAfterAllowToAdd > RangeValidationRule.MaxPool)
                    {
                        NoOfRangesToAdd.Text = (RangeValidationRule.MaxPool - RangeValidationRule.CurrentTotalRangesCount).ToString();
                    }
                }
            }
            else
            {
                ValueAfterAllowToAdd = NewValue + RangeValidationRule.CurrentTotalRangesCount;
                if (ValueAfterAllowToAdd > RangeValidationRule.MaxPool)
                {
                    NoOfRangesToAdd.Text = (RangeValidationRule.MaxPool - RangeValidationRule.CurrentTotalRangesCount).ToString();
                }
            }
        }
        private void NoOfRangesToAdd_LostFocus(object sender, RoutedEventArgs e)
        {
            // At the shared limit the box is forced to "0". An emptied box becomes "1".
            if (RangeValidationRule.CurrentTotalRangesCount >= RangeValidationRule.MaxPool)
            {
                NoOfRangesToAdd.Text = "0";
                return;
            }
            if (NoOfRangesToAdd.Text.Trim() == string.Empty)
            {
                NoOfRangesToAdd.Text = "1";
            }
        }

        /// <summary>
        /// Routed event raised to log the results of the control operations
        /// </summary>
        public event RoutedEventHandler Log
        {
            add { this.AddHandler(LogEvent, value); }
            remove { this.RemoveHandler(LogEvent, value); }
        }

        /// <summary>
        /// Raise the Log routed event with the passed result and message
        /// </summary>
        /// <param name="result"></param>
        /// <param name="message"></param>
        public void RaiseLogEvent(OpResult result, string message)
        {
            if (LogEvent != null)
            {
                LogEventArgs args = new LogEventArgs(LogEvent, this, result, message);
                this.RaiseEvent(args);
            }
        }

        /// <summary>
        /// Delegate to be equipped by the user to catch RangeChanged event handler and
        /// checks the result by RangeChangeEventArgs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="Message"></param>
        public delegate void RangeChangeHandler(object sender, RangeChangeEventArgs Message);
        /// <summary>
        /// Delegate to be equipped by the user to catch the InvalidRange event and
        /// cleck the IsInvalid Boolean value in RangeInvalidEventArgs for more
        /// info.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="Message"></param>
        public delegate void RangeInvalidHandler(object sender, RangeInvalidEventArgs Message);
    }
}
