// Stands in for the iButton 1-Wire USB adapter's COM library (coclass MultiBtnWrapper): it finds
// the buttons attached to the adapter's ports and reads, writes and deletes the files on the one it
// has selected. The adapter is the folder that the environment variable IBUTTON_HOME names: each
// port is a folder named by its number, each button on it a folder named by its 8-byte ROM id in
// hex (byte 0, the family code, first), and the button's files are the files in that folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RMIBtnWrapperLib
{
    public class MultiBtnWrapper : IBtnWrapperBase
    {
        private const short USB_PORT_TYPE = 6;
        private const short ANY_FAMILY = 255;

        private string adapterFolder;
        private List<string> buttonsOnPort = new List<string>();
        private int buttonIndex = -1;
        private short familyFilter = ANY_FAMILY;

        public short PortType { get; set; }

        public short PortNumber { get; set; }

        /// <summary>
        /// Opens the adapter of PortType: the stand-in has only the USB one, the IBUTTON_HOME folder.
        /// </summary>
        public void CreateButton()
        {
            string home = Environment.GetEnvironmentVariable("IBUTTON_HOME");
            if (PortType != USB_PORT_TYPE || string.IsNullOrEmpty(home) || !Directory.Exists(home))
                throw new IOException("No 1-Wire adapter of port type " + PortType + " (IBUTTON_HOME)");
            adapterFolder = home;
        }

        /// <summary>
        /// Selects the first button on PortNumber whose family code matches (255 = any family).
        /// </summary>
        public bool FindFirstBtn(short familyCode)
        {
            if (adapterFolder == null)
                throw new InvalidOperationException("CreateButton was not called");
            familyFilter = familyCode;
            string portFolder = Path.Combine(adapterFolder, PortNumber.ToString(CultureInfo.InvariantCulture));
            buttonsOnPort = Directory.Exists(portFolder)
                ? Directory.GetDirectories(portFolder).Where(IsRomFolder).OrderBy(p => p, StringComparer.Ordinal).ToList()
                : new List<string>();
            buttonIndex = -1;
            return FindNextBtn();
        }

        /// <summary>
        /// Selects the next button on the port; false (and nothing selected) when there is none.
        /// </summary>
        public bool FindNextBtn()
        {
            for (buttonIndex++; buttonIndex < buttonsOnPort.Count; buttonIndex++)
            {
                if (familyFilter == ANY_FAMILY || GetROMSerialNum()[0] == familyFilter)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Releases the selected button.
        /// </summary>
        public void CloseButton()
        {
            buttonsOnPort = new List<string>();
            buttonIndex = -1;
        }

        public string GetROMSerialNumString()
        {
            return Path.GetFileName(SelectedButton()).ToUpperInvariant();
        }

        public byte[] GetROMSerialNum()
        {
            string rom = Path.GetFileName(SelectedButton());
            byte[] bytes = new byte[8];
            for (int i = 0; i < 8; i++)
                bytes[i] = byte.Parse(rom.Substring(2 * i, 2), NumberStyles.HexNumber);
            return bytes;
        }

        /// <summary>
        /// Opens the selected button for file access when its family code matches (255 = any).
        /// </summary>
        public bool OpenNonMotoBtn(short familyCode)
        {
            return familyCode == ANY_FAMILY || GetROMSerialNum()[0] == familyCode;
        }

        public bool DoesFileExist(string fileName)
        {
            return File.Exists(Path.Combine(SelectedButton(), fileName));
        }

        public void DeleteFile(string fileName)
        {
            File.Delete(Path.Combine(SelectedButton(), fileName));
        }

        public string ReadFile(string fileName)
        {
            return File.ReadAllText(Path.Combine(SelectedButton(), fileName));
        }

        public void WriteFile(string fileName, string contents)
        {
            File.WriteAllText(Path.Combine(SelectedButton(), fileName), contents);
        }

        private string SelectedButton()
        {
            if (buttonIndex < 0 || buttonIndex >= buttonsOnPort.Count)
                throw new InvalidOperationException("No button selected");
            return buttonsOnPort[buttonIndex];
        }

        private static bool IsRomFolder(string path)
        {
            string name = Path.GetFileName(path);
            return name.Length == 16 && name.All(Uri.IsHexDigit);
        }
    }
}
