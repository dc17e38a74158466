/*
 * Validates one edited row of a grid of uint ranges and, when the user agrees, merges it with any
 * rows it overlaps or touches. Validate reads the row list and the edited row index from static
 * fields set beforehand. It reports back through static flags and through the range's own IsValid
 * and ErrorMsg. The checks run in order: empty or partial bounds, range limits, minimum above
 * maximum with an offer to swap, and then the overlap scan. Because the flags are static, every
 * instance and every grid shares them, so validations must not interleave.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using ASK.Core;
using Pritatro.CommonCPS.ResourceRepository;
using ResourceRepository = Pritatro.CommonCPS.ResourceRepository;
using System.Windows;
using System.Globalization;

namespace ASKAdminLib.Controls
{
    public class RangeValidationRule : ValidationRule
    {
        /// <summary>
        /// Equals uint.MaxValue, the highest value a bound can hold.
        /// </summary>
        public const uint MaxRange = 0xFFFFFFFF;
        public const int MaxPool = 200;

        public static int ProductSelectedIndex = 0;
        /// <summary>
        /// Validate reads this list and CurrentDataGridRowIndex; both are shared by all instances
        /// and must be set before the rule runs. With a non-negative index and a null list, the
        /// exception is swallowed and the row ends up marked invalid with an empty message.
        /// </summary>
        public static FieldValueRangeRecSet CurrentDataGridRanges;
        public static int CurrentDataGridRowIndex;
        public static bool IsValidRow = false;
        public static bool IsRefreshGrid = false;
        public static bool IsNewRow = false;
        public static int CurrentTotalRangesCount = 0;
        /// <summary>
        /// Holds the indexes into CurrentDataGridRanges of rows merged into the edited range; it is
        /// cleared at the start of each validation.
        /// </summary>
        public static List<int> RowsToBeRemoved = new List<int>();

        /// <summary>
        /// This field is never assigned here, so the message boxes get the default
        /// MessageBoxOptions.None.
        /// </summary>
        private MessageBoxOptions m_mbOptions;        
        public static Dictionary<System.Windows.Controls.Button, Dictionary<CheckBox, TextBox>> ListOfAddButtons = new Dictionary<Button, Dictionary<CheckBox, TextBox>>();

        #region ValidationRule
        
        /// <summary>
        /// Always returns a passing ValidationResult with errorMsg as its content, so WPF never
        /// flags the binding group; the outcome reaches the grid through range.IsValid,
        /// range.ErrorMsg and the static flags instead.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string errorMsg = string.Empty;
            IsValidRow = false;

            // Only the first item of the binding group is checked; this line sits outside the try,
            // so a value that isn't a BindingGroup throws to the caller.
            AccessFieldValueRange range = (value as BindingGroup).Items[0] as AccessFieldValueRange;

            try
            {
                IsRefreshGrid = false;

                RowsToBeRemoved.Clear();

                //If index is out of bounds, it is a brand new row and you should allow it
                if ((CurrentDataGridRowIndex < 0) || (CurrentDataGridRowIndex >= CurrentDataGridRanges.Count))
                {
                    // A new row skips the empty, limit and order checks, but it still goes through
                    // the overlap scan when both of its bounds are set.
                    IsValidRow = true;
                    IsRefreshGrid = true;
                }
                else
                {
                    //If both empty, no debug required, allow row
                    if ((range.Maximum == null) && (range.Minimum == null))
                    {
                        IsValidRow = true;
                        goto end;
                    }

                    //If one is empty, enter error message ("Cannot be empty") in textbox
                    if ((range.Minimum == null) && (range.Maximum != null) || ((range.Minimum != null) && (range.Maximum == null)))
                    {
                        // Example: a Minimum of 5 with an empty Maximum gives this message, and
                        // the overlap scan is skipped because errorMsg is no longer empty.
                        errorMsg = ResourceRepository.Resources.Cannot_be_empty;
                        goto end;
                    }
                        
                    //If either value is outside of bounds (if either value is negative or greater than max range), print debug message ("Out of bounds") in the same textbox
                    if ((range.Minimum < 0) || (range.Maximum < 0) || (range.Minimum > MaxRange) || (range.Maximum > MaxRange))
                    {
                        errorMsg = ResourceRepository.Resources.Out_Of_Range;
                        goto end;
                    }                    

                    // If the minimum is greater than the maximum (this case doesn't need to be treated as an overlap because it is blatantly wrong), ask whether to swap the values
                    if ((range.Minimum > range.Maximum) && (range.Minimum != null) && (range.Maximum != null))
                    {
                        // Yes swaps the bounds in place and accepts the row; No leaves them as
                        // they are and records an error that also blocks the overlap scan.
                        if (MessageBox.Show(ResourceRepository.Resources.Would_you_like_swap_values, ResourceRepository.Resources.Field_Data_Range_Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes, m_mbOptions) == MessageBoxResult.Yes)
                        {
                            uint? temp = range.Minimum;
                            range.Minimum = range.Maximum;
                            range.Maximum = temp;
                            IsRefreshGrid = true;
                            IsValidRow = true;
                        }
                        else
                        {
                            errorMsg = ResourceRepository.Resources.Minimum_value_must_be_less;                            
                        }

                        goto end;
                    }
                }

            end:

                #region New Valid Range Check Logic

                if (errorMsg == string.Empty && CurrentDataGridRanges != null && CurrentDataGridRanges.Count > 0 && range.Maximum != null && range.Minimum != null)
                {
                    bool allow = false;
                    IsValidRow = true;
                    for (int i = 0; i < CurrentDataGridRanges.Count; i++)
                    {
                        // The row being edited is skipped so a range is never merged with itself,
                        // and so is a row already merged into it.
                        if ((i != CurrentDataGridRowIndex) && !RowsToBeRemoved.Contains(i))
                        {
                            AccessFieldValueRange curr = CurrentDataGridRanges[i];
                            if (curr.Maximum != null && curr.Minimum != null && curr.IsValid)
                            {
                                uint rMax = range.Maximum.Value, rMin = range.Minimum.Value;
                                if ((range.Minimum >= curr.Minimum) && (range.Minimum <= curr.Maximum))
                                    goto isValid;

                                if ((range.Maximum >= curr.Minimum) && (range.Maximum <= curr.Maximum))
                                    goto isValid;

                                if ((range.Minimum > curr.Maximum) && (range.Maximum < curr.Maximum))
                                    goto isValid;

                                if ((range.Minimum < curr.Minimum) && (range.Maximum > curr.Minimum))
                                    goto isValid;

                                // Adjacent ranges merge too. The arithmetic is done in double
                                // because uint arithmetic would wrap: with an rMin of 0, rMin - 1
                                // would become 4294967295 and match a row that ends at MaxRange.
                                if ((((double)rMax + 1) == curr.Minimum) || (((double)rMin - 1) == curr.Maximum))
                                    goto isValid;

                                if ((range.Maximum == curr.Minimum) || (range.Minimum == curr.Maximum))
                                    goto isValid;

                                // A range lying strictly inside curr also merges; any other case
                                // moves on to the next row.
                                if (!((range.Maximum < curr.Maximum) && (range.Minimum > curr.Minimum)))
                                    continue;

                            isValid:

                                if (!allow)
                                {
                                    if (System.Windows.MessageBox.Show(Resources.Would_you_like_to_merge, Resources.Field_Data_Range_Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes, m_mbOptions) == MessageBoxResult.Yes)
                                    {
                                        allow = true;
                                    }
                                    else
                                    {
                                        errorMsg = ResourceRepository.Resources.Range_entered_overlaps;
                                        IsValidRow = false;
                                        break;
                                    }
                                }

                                if (allow)
                                {                                        
                                    // The range only ever widens, and every row is compared again with
                                    // the widened bounds. Example: 10-20 merged with 21-30 becomes
                                    // 10-30, which can then reach a row 31-40 listed before either.
                                    if (range.Maximum < curr.Maximum)
                                        range.Maximum = curr.Maximum;
                                    if (range.Minimum > curr.Minimum)
                                        range.Minimum = curr.Minimum;

                                    // The caller removes those rows after the merged row is kept.
                                    RowsToBeRemoved.Add(i);
                                    // Setting i to -1 restarts the scan at row 0 after the loop's
                                    // increment. Each restart follows a merge that adds a new
                                    // index to RowsToBeRemoved, and those rows are skipped from
                                    // then on, so there is at most one restart per row.
                                    i = -1;

                                    IsRefreshGrid = true;
                                    IsValidRow = true;
                                }
                            }
                        }
                    }
                }
                else if (errorMsg == string.Empty)
                    IsValidRow = true;

                #endregion
            }
            catch
            { }

            range.IsValid = IsValidRow;
            range.ErrorMsg = errorMsg;

            return new ValidationResult(true, errorMsg);
        }
        #endregion      
    }
}
