namespace ASKAdminLib
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Modified Image control to be able to change the source with grey / colored
    /// </summary>
    public class EnableDisableImage : Image
    {
        /// <summary>
        /// Overriding IsEnabled metadata routes every enable/disable change through the greyscale
        /// handler; the default stays true so a new image starts coloured.
        /// </summary>
        static EnableDisableImage()
        {
            // Static constructor which overrides the IsEnabled metadata.
            IsEnabledProperty.OverrideMetadata(
                typeof(EnableDisableImage),
                new FrameworkPropertyMetadata(true, OnModifyGreyScaleOfEnabledImageChanged));
        }

        private static void OnModifyGreyScaleOfEnabledImageChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            EnableDisableImage image = source as EnableDisableImage;

            // Determine the new image based on the IsEnabled properties.
            bool newValue = Convert.ToBoolean(args.NewValue);

            if (image != null)
            {
                if (!newValue)
                {
                    // If not enabled, convert the image to grayscale, and set the opacity.
                    // Store the original image for future use.
                    if (image.Source != null)
                    {
                        BitmapImage original = new BitmapImage(new Uri(image.Source.ToString()));
                        // Gray32Float drops the alpha channel, so the original bitmap is kept as the
                        // opacity mask to preserve transparent areas.
                        image.Source = new FormatConvertedBitmap(original, PixelFormats.Gray32Float, null, 0);
                        image.OpacityMask = new ImageBrush(original);
                    }
                }
                else
                {
                    // If enabled, use original image and clear out the opacity mask; a source set
                    // while disabled is kept as it is.
                    FormatConvertedBitmap greyScale = image.Source as FormatConvertedBitmap;
                    if (greyScale != null)
                    {
                        image.Source = greyScale.Source;
                    }
                    image.OpacityMask = null;
                }
            }
        }
    }
}
