/*
 * Builds the string resource IDs that name theme brushes, and resolves them to Brush objects. Each
 * key in AkaColorKeys is joined from a control prefix followed by state, color and sometimes
 * literal segments, so the prefixes and the two word classes below decide the exact text of every
 * key. ColorKeyBrush pairs such a key with a type in a ComponentResourceKey and looks it up in WPF
 * resources. A key must match the ResourceId under which a brush is declared character for
 * character, or the lookup finds nothing. No instance state exists, and the public constructors
 * are empty.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace ASKAdminLib.Controls
{
    /**
     * The strings in this class represent indexes into the color resource dictionary
     **/
    public class AkaColorKeys
    {
        /// <summary>
        /// All members are static, so nothing needs an instance and the constructor does nothing.
        /// </summary>
        public AkaColorKeys() { }
        // control colors
        public static string ButtonClass = "Button";
        /// <summary>
        /// Static initializers run in textual order, so each prefix must stay declared above the
        /// keys that use it; one moved below would still be null when those keys are built and
        /// would simply drop out of them. The fields are writable, but each composite key is built
        /// once at type initialization, so reassigning a prefix later leaves the keys already built
        /// unchanged.
        /// </summary>
        public static string ComboBoxClass = "ComboBox";
        public static string TextBoxClass = "TextBox";
        public static string CheckBoxClass = "CheckBox";
        /// <summary>
        /// The value keeps its "Class" suffix, so label keys start with "LabelClass"; for example,
        /// LabelForeground is "LabelClassForeground".
        /// </summary>
        public static string LabelClass = "LabelClass";
        public static string AclListBoxItemExpClass = "AclListBoxItemExp";
        public static string ListViewItemClass = "ListViewItem";
        public static string ListBoxItemClass = "ListBoxItem";
        public static string ListBoxClass = "ListBox";
        public static string AclExpanderClass = "AclExpander";
        public static string DataGridClass = "DataGrid";
        public static string FrameClass = "Frame";
        public static string RepeatButtonClass = "RepeatButton";
        public static string ScrollBarClass = "ScrollBar";

        //Button Colors
        public static string ButtonNormalBackground = ButtonClass + ControlState.Normal + ControlColor.Background;
        /// <summary>
        /// Segments join with no separator: "Button" + "Normal" + "Foreground" gives
        /// "ButtonNormalForeground".
        /// </summary>
        public static string ButtonNormalForeground = ButtonClass + ControlState.Normal + ControlColor.Foreground;
        public static string ButtonPressedBackground = ButtonClass + ControlState.Pressed + ControlColor.Background;
        public static string ButtonPressedForeground = ButtonClass + ControlState.Pressed + ControlColor.Foreground;
        public static string ButtonHoverBackground = ButtonClass + ControlState.Hover + ControlColor.Background;
        public static string ButtonHoverForeground = ButtonClass + ControlState.Hover + ControlColor.Foreground;
        public static string ButtonInValidBackground = ButtonClass + ControlState.InValid + ControlColor.Background;
        public static string ButtonInValidForeground = ButtonClass + ControlState.InValid + ControlColor.Foreground;

        /// <summary>
        /// The border reuses the Normal state with ControlColor.Border, giving
        /// "ButtonNormalBorder"; no key exists for a border in any other state.
        /// </summary>
        public static string ButtonBorderBrush = ButtonClass + ControlState.Normal + ControlColor.Border;

        //ComboBox Colors
        public static string ComboBoxBackground = ComboBoxClass + ControlColor.Background;
        /// <summary>
        /// The plain ComboBox keys skip the state segment ("ComboBoxForeground"), while the invalid
        /// ones insert it ("ComboBoxInValidForeground"); TextBox, CheckBox, Label and ListBox below
        /// follow the same pattern.
        /// </summary>
        public static string ComboBoxForeground = ComboBoxClass + ControlColor.Foreground;
        public static string ComboBoxInValidBackground = ComboBoxClass + ControlState.InValid + ControlColor.Background;
        public static string ComboBoxInValidForeground = ComboBoxClass + ControlState.InValid + ControlColor.Foreground;

        // Textbox Colors
        public static string TextBoxBackground = TextBoxClass + ControlColor.Background;
        public static string TextBoxForeground = TextBoxClass + ControlColor.Foreground;
        public static string TextBoxInValidBackground = TextBoxClass + ControlState.InValid + ControlColor.Background;
        public static string TextBoxInValidForeground = TextBoxClass + ControlState.InValid + ControlColor.Foreground;

        //CheckBox Colors
        public static string CheckBoxBackground = CheckBoxClass + ControlColor.Background;
        public static string CheckBoxForeground = CheckBoxClass + ControlColor.Foreground;
        public static string CheckBoxInValidBackground = CheckBoxClass + ControlState.InValid + ControlColor.Background;
        public static string CheckBoxInValidForeground = CheckBoxClass + ControlState.InValid + ControlColor.Foreground;

        //Label Colors
        public static string LabelBackground = LabelClass + ControlColor.Background;
        public static string LabelForeground = LabelClass + ControlColor.Foreground;
        public static string LabelInValidBackground = LabelClass + ControlState.InValid + ControlColor.Background;
        public static string LabelInValidForeground = LabelClass + ControlState.InValid + ControlColor.Foreground;
        public static string LabelDisabledBackground = LabelClass + ControlState.Disabled + ControlColor.Background;
        /// <summary>
        /// Labels add a Disabled pair, for example "LabelClassDisabledForeground".
        /// </summary>
        public static string LabelDisabledForeground = LabelClass + ControlState.Disabled + ControlColor.Foreground;

        // ListBoxSubItem Colors
        public static string AclListBoxItemExpNormalBackground = AclListBoxItemExpClass + ControlState.Normal + ControlColor.Background;
        public static string AclListBoxItemExpNormalForeground = AclListBoxItemExpClass + ControlState.Normal + ControlColor.Foreground;
        public static string AclListBoxItemExpIsSelectedBackground = AclListBoxItemExpClass + ControlState.Selected + ControlColor.Background;
        /// <summary>
        /// The IsSelected keys use the Selected state word rather than the member name, giving
        /// "AclListBoxItemExpSelectedForeground".
        /// </summary>
        public static string AclListBoxItemExpIsSelectedForeground = AclListBoxItemExpClass + ControlState.Selected + ControlColor.Foreground;
        public static string AclListBoxItemExpInValidBackground = AclListBoxItemExpClass + ControlState.InValid + ControlColor.Background;
        public static string AclListBoxItemExpInValidForeground = AclListBoxItemExpClass + ControlState.InValid + ControlColor.Foreground;
        public static string AclListBoxItemExpDisabledBackground = AclListBoxItemExpClass + ControlState.Disabled + ControlColor.Background;
        public static string AclListBoxItemExpDisabledForeground = AclListBoxItemExpClass + ControlState.Disabled + ControlColor.Foreground;

        public static string AclListBoxItemExpStrokeBrush = AclListBoxItemExpClass + ControlState.Normal + ControlColor.Border;
        /// <summary>
        /// A literal "Fill" takes the state position, giving "AclListBoxItemExpFillBackground".
        /// </summary>
        public static string AclListBoxItemExpFillBrush = AclListBoxItemExpClass + "Fill" + ControlColor.Background;

        //ListViewItem Colors
        public static string ListViewItemNormalBackground = ListViewItemClass + ControlState.Normal + ControlColor.Background;
        public static string ListViewItemNormalForeground = ListViewItemClass + ControlState.Normal + ControlColor.Foreground;
        public static string ListViewItemIsSelectedBackground = ListViewItemClass + ControlState.Selected + ControlColor.Background;
        public static string ListViewItemIsSelectedForeground = ListViewItemClass + ControlState.Selected + ControlColor.Foreground;
        public static string ListViewItemInValidBackground = ListViewItemClass + ControlState.InValid + ControlColor.Background;
        public static string ListViewItemInValidForeground = ListViewItemClass + ControlState.InValid + ControlColor.Foreground;

        //ListBoxItem Colors
        public static string ListBoxItemNormalBackground = ListBoxItemClass + ControlState.Normal + ControlColor.Background;
        public static string ListBoxItemNormalForeground = ListBoxItemClass + ControlState.Normal + ControlColor.Foreground;
        public static string ListBoxItemIsSelectedBackground = ListBoxItemClass + ControlState.Selected + ControlColor.Background;
        public static string ListBoxItemIsSelectedForeground = ListBoxItemClass + ControlState.Selected + ControlColor.Foreground;
        public static string ListBoxItemInValidBackground = ListBoxItemClass + ControlState.InValid + ControlColor.Background;
        public static string ListBoxItemInValidForeground = ListBoxItemClass + ControlState.InValid + ControlColor.Foreground;

        //ListBox Colors
        public static string ListBoxBackground = ListBoxClass + ControlColor.Background;
        public static string ListBoxForeground = ListBoxClass + ControlColor.Foreground;
        public static string ListBoxInValidBackground = ListBoxClass + ControlState.InValid + ControlColor.Background;
        public static string ListBoxInValidForeground = ListBoxClass + ControlState.InValid + ControlColor.Foreground;

        //AclExpander Colors
        public static string AclExpanderNormalBackground = AclExpanderClass + ControlState.Normal + ControlColor.Background;
        public static string AclExpanderNormalForeground = AclExpanderClass + ControlState.Normal + ControlColor.Foreground;
        /// <summary>
        /// Border is a middle segment here, so the value is "AclExpanderBorderBackground"; the two
        /// brushes below append "_1" and "_2" after "Foreground", as in
        /// "AclExpanderBorderForeground_1".
        /// </summary>
        public static string AclExpanderBorderBackground = AclExpanderClass + ControlColor.Border + ControlColor.Background;
        public static string AclExpanderBorderBrush1 = AclExpanderClass + ControlColor.Border + ControlColor.Foreground + "_1";
        public static string AclExpanderBorderBrush2 = AclExpanderClass + ControlColor.Border + ControlColor.Foreground + "_2";
        public static string AclExpanderInValidBackground = AclExpanderClass + ControlState.InValid + ControlState.InValid + ControlColor.Background;
        public static string AclExpanderInValidForeground = AclExpanderClass + ControlState.InValid + ControlState.InValid + ControlColor.Foreground;

        //DataGrid Colors
        public static string DataGridColHeaderBackground = DataGridClass + ControlColor.Background;
        /// <summary>
        /// The column-header keys carry no header word, so the value is just "DataGridForeground".
        /// </summary>
        public static string DataGridColHeaderForeground = DataGridClass + ControlColor.Foreground;

        //Frame Colors
        public static string FrameBackground = FrameClass + ControlState.Normal + ControlColor.Background;
        /// <summary>
        /// The literal segment already ends in "Background" and ControlColor.Background is appended
        /// after it, so the key reads "FrameNormalFrameContentAreaBackgroundBackground".
        /// </summary>
        public static string FrameContentAreaBackground = FrameClass + ControlState.Normal + "FrameContentAreaBackground" + ControlColor.Background;
        public static string FrameContentAreaPopupDialogueBackground = FrameClass + ControlState.Normal + "FrameContentAreaPopupDialogueBackground" + ControlColor.Background;
        public static string FrameContentAreaTreeViewBackground = FrameClass + ControlState.Normal + "FrameContentAreaTreeViewBackground" + ControlColor.Background;

        public static string FrameForeground = FrameClass + ControlState.Normal + ControlColor.Foreground;
        /// <summary>
        /// Uses the SpecialWindow state in place of Normal, giving "FrameSpecialWindowForeground".
        /// </summary>
        public static string FrameForegroundSpecialWindow = FrameClass + ControlState.SpecialWindow + ControlColor.Foreground;

        public static string FrameNavigationFillBrush = FrameClass + "NavigavationFill" + ControlColor.Background;

        //RepeatButton Colors
        public static string RepeatButtonBackground = RepeatButtonClass + ControlState.Normal + ControlColor.Background;
        public static string RepeatButtonBorderBrush = RepeatButtonClass + ControlState.Normal + ControlColor.Border;
        /// <summary>
        /// ControlColor.Pressed, not ControlState.Pressed, is the last segment here, giving
        /// "RepeatButtonNormalPressed"; both hold the same word, so a key's text can't show which
        /// class supplied it.
        /// </summary>
        public static string RepeatButtonPressedBrush = RepeatButtonClass + ControlState.Normal + ControlColor.Pressed;
        public static string RepeatButtonDisabledForegroundBrush = RepeatButtonClass + ControlState.Normal + ControlColor.Foreground;
        /// <summary>
        /// "Fill" comes before the color word, giving "RepeatButtonNormalFillPressed".
        /// </summary>
        public static string RepeatButtonFillBrush = RepeatButtonClass + ControlState.Normal + "Fill" + ControlColor.Pressed;
        //Scroll Bar
        public static string ScrollBarHorizontalBackground = ScrollBarClass + ControlState.Normal + "Horizontal" + ControlColor.Background;
        /// <summary>
        /// The orientation and part name sit between the state and the color, giving
        /// "ScrollBarNormalHorizontalThumbBackground".
        /// </summary>
        public static string ScrollBarHorizontalThumbBackground = ScrollBarClass + ControlState.Normal + "HorizontalThumb" + ControlColor.Background;
        public static string ScrollBarHorizontalThumbBorderBrush = ScrollBarClass + ControlState.Normal + "HorizontalThumbBorder" + ControlColor.Border;
        public static string ScrollBarVerticalBackground = ScrollBarClass + ControlState.Normal + "Vertical" + ControlColor.Background;
        public static string ScrollBarVerticalThumbBackground = ScrollBarClass + ControlState.Normal + "VerticalThumb" + ControlColor.Background;
        public static string ScrollBarVerticalThumbBorderBrush = ScrollBarClass + ControlState.Normal + "VerticalThumb" + ControlColor.Border;
    }

    /// <summary>
    /// Holds the state words that go between a control prefix and a color word in AkaColorKeys.
    /// </summary>
    public class ControlState
    {
        public ControlState() { }
        public static string Normal = "Normal";
        public static string SpecialWindow = "SpecialWindow";
        public static string Selected = "Selected";
        public static string Pressed = "Pressed";
        public static string Hover = "Hover";
        public static string Enabled = "Enabled";
        public static string Disabled = "Disabled";
        public static string InValid = "InValid";
        public static string Focus = "Focus";
    }

    /// <summary>
    /// Holds the color words, which usually form the last segment of a key.
    /// </summary>
    public class ControlColor
    {
        public ControlColor() { }
        public static string Background = "Background";
        public static string Foreground = "Foreground";
        public static string Preview = "Preview";
        public static string Border = "Border";
        public static string Pressed = "Pressed";
    }
    
    /// <summary>
    /// Resolves a key from AkaColorKeys to the Brush stored under it.
    /// </summary>
    public class ColorKeyBrush
    {
        /// <summary>
        /// Wraps the type and key in a ComponentResourceKey and asks a fresh, parentless
        /// FrameworkElement for it, so only application and theme resources are searched, never
        /// those of any window. It returns null when nothing matches, and a matching resource that
        /// isn't a Brush makes the cast throw.
        /// </summary>
        static public System.Windows.Media.Brush GetBrushFromColorKey(Type type ,string colorKey)
        {
            // ComponentResourceKey equality compares both the type and the ID, so the type must be
            // the one used where the brush's key is declared, not just any type from that
            // assembly.
            ComponentResourceKey crkey = new ComponentResourceKey(type,colorKey);
          
            // The element exists only to reach TryFindResource and joins no visual tree; a new one
            // is made on every call.
            FrameworkElement ele = new FrameworkElement();
            return (System.Windows.Media.Brush)ele.TryFindResource(crkey);
        }
    }
}
