/*
 * Adds a Revit ribbon panel with one button that launches ShowBrowserCommand, closes the shared
 * LandarexApplication when Revit shuts down, and turns the embedded icon bitmaps into WPF images
 * for that button.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Landarex.Core;

using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;

namespace Landarex.AddIn
{
    /// <summary>
    /// Represents the Landarex Add-In for Autodesk Revit.
    /// </summary>
    public class LandarexAddIn : IExternalApplication
    {
        /// <summary>
        /// Adds the Landarex panel with one button that runs ShowBrowserCommand.
        /// </summary>
        Result IExternalApplication.OnStartup(UIControlledApplication application)
        {
            RibbonPanel panel = application.CreateRibbonPanel("Landarex");
            // When the button is clicked, Revit loads this assembly from its file location and
            // creates the command class by its full type name, so this must stay in step with
            // ShowBrowserCommand.
            PushButton button = (PushButton)panel.AddItem(new PushButtonData("Landarex", "Landarex", typeof(LandarexAddIn).Assembly.Location, typeof(ShowBrowserCommand).FullName));
            button.Image = GetBitmapSource(Properties.Resources.icon16);
            button.LargeImage = GetBitmapSource(Properties.Resources.Ikona_2);
            return Result.Succeeded;
        }

        Result IExternalApplication.OnShutdown(UIControlledApplication application)
        {
            LandarexApplication.Close();
            return Result.Succeeded;
        }

        BitmapSource GetBitmapSource(Bitmap b)
        {
            // Pixels are copied one at a time, row by row, into a buffer with four bytes per pixel
            // in BGRA order to match Bgra32. A 16x16 bitmap would need 1024 bytes and a 64-byte
            // stride, and pixel (3, 2) would start at 2*64 + 3*4 = 140.
            byte[] array = new byte[b.Width * b.Height * 4];
            for (int i = 0; i < b.Height; i++)
            {
                for (int j = 0; j < b.Width; j++)
                {
                    System.Drawing.Color pixel = b.GetPixel(j, i);
                    array[i * b.Width * 4 + j * 4] = pixel.B;
                    array[i * b.Width * 4 + j * 4 + 1] = pixel.G;
                    array[i * b.Width * 4 + j * 4 + 2] = pixel.R;
                    array[i * b.Width * 4 + j * 4 + 3] = pixel.A;
                }
            }

            return BitmapSource.Create(b.Width, b.Height, 96.0, 96.0, System.Windows.Media.PixelFormats.Bgra32, null, array, b.Width * 4);
        }
    }
}
