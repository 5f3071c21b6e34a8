using System;
using System.Text;
using System.Windows.Forms;

namespace RenveRel.KeepWeightin
{
    /// <summary>
    /// License algorithm: device ID generation and license key check.
    /// </summary>
    public class LicenseManager
    {
        //structure of the productData array:
        //[0]: program name, for example: "Keep Weightin'";
        //[1]: program version, for example: "2.0";
        private string[] productData;

        #region "OEM Code Attributes"

        /// <summary>
        /// The KernelIoControl function sends a driver-defined control code directly to a specified device driver, causing the
        /// corresponding device to perform the corresponding operation. The control code declared below is applicable to the Windows CE platform only.
        /// </summary>
        /// <param name="IoControlCode">[in] Specifies the I/O control code for the operation. This value identifies the specific operation to be performed and the type of device on which to perform it.</param>
        /// <param name="InputBuffer">[in][optional] Pointer to a buffer that contains the data required to perform the operation.</param>
        /// <param name="InputBufferSize">[in] Size, in bytes, of the buffer pointed to by the InputBuffer parameter.</param>
        /// <param name="OutputBuffer">[out][optional] Pointer to a buffer that receives the operation's output data. </param>
        /// <param name="OutputBufferSize">[in] Size, in bytes, of the buffer pointed to by the OutputBuffer parameter.</param>
        /// <param name="BytesReturned">[out][optional] Pointer to a 32-bit variable that receives the size, in bytes, of the data stored into the buffer pointed to by the OutputBuffer parameter.</param>
        /// <returns>
        /// If the operation is successful and the IOCTL returns data to the buffer, the return value is true.
        /// If the operation is not successful or is successful but the IOCTL does not return a buffer, the return value is false.
        /// </returns>
        [System.Runtime.InteropServices.DllImport("coredll.dll")]
        private static extern bool KernelIoControl
        (
            int IoControlCode,
            IntPtr InputBuffer,
            int InputBufferSize,
            byte[] OutputBuffer,
            int OutputBufferSize,
            ref int BytesReturned
        );

        /// <summary>
        /// Device Variables
        /// </summary>
        private static int fileDeviceHal = 0x101;
        private static int fileAnyAccess = 0;
        private static int methodBuffered = 0;
        /// <summary>
        /// In C# the shift binds tighter than |, and both the access and method fields are 0. That
        /// makes the code 0x101 &lt;&lt; 16 | 84 = 0x01010054.
        /// </summary>
        private static int ioctlHalGetDeviceId = fileDeviceHal << 16 | fileAnyAccess << 14 | 84 | methodBuffered;

        #endregion

        /// <summary>
        /// Constructor gets application data as input
        /// </summary>
        /// <param name="straProductData">Application data</param>
        public LicenseManager(string[] straProductData)
        {
            productData = straProductData;
        }

        /// <summary>
        /// Read device ID
        /// </summary>
        /// <returns>Device ID</returns>
        public string GetDeviceId()
        {
            // Every offset and length below is read from this 256-byte buffer. An offset or length
            // that points past its end throws instead of reading further.
            byte[] baSerialNumberBuffer = new byte[256];
            int iSerialNumberBufferSize = baSerialNumberBuffer.Length;
            int iBytesReturned = 0;

            // interface call to KernelIoControl()
            bool fSuccess = KernelIoControl
            (
                ioctlHalGetDeviceId,
                IntPtr.Zero,
                0,
                baSerialNumberBuffer,
                iSerialNumberBufferSize,
                ref iBytesReturned
            );

            // A failed call yields null rather than throwing.
            if (fSuccess == false)
            {
                return null;
            }
            else
            {
                // Fixed header positions in the returned buffer, each an Int32 in machine byte
                // order. Byte 4 holds the device-info offset, byte 12 the serial-number offset and
                // byte 16 the serial-number length.
                int iDeviceInfoOffset = BitConverter.ToInt32(baSerialNumberBuffer, 4);
                int iSerialNumberSriptOffset = BitConverter.ToInt32(baSerialNumberBuffer, 12);
                int iSerialNumberSriptLength = BitConverter.ToInt32(baSerialNumberBuffer, 16);

                StringBuilder sbSerialNumber = new StringBuilder();
                // The result starts with 8 hex digits and then three groups of 4, each followed by
                // a dash. X4 on an Int16 prints its 16 bits, so a negative value still gives
                // exactly 4 digits.
                sbSerialNumber.Append(String.Format("{0:X8}-{1:X4}-{2:X4}-{3:X4}-",
                    BitConverter.ToInt32(baSerialNumberBuffer, iDeviceInfoOffset),
                    BitConverter.ToInt16(baSerialNumberBuffer, iDeviceInfoOffset + 4),
                    BitConverter.ToInt16(baSerialNumberBuffer, iDeviceInfoOffset + 6),
                    BitConverter.ToInt16(baSerialNumberBuffer, iDeviceInfoOffset + 8)));

                // Each serial byte adds two uppercase hex digits, so a length of 8 adds 16
                // characters. A length of 0 leaves the ID ending in a dash.
                for (int i = iSerialNumberSriptOffset; i < (iSerialNumberSriptOffset + iSerialNumberSriptLength); i++)
                {
                    sbSerialNumber.Append(String.Format("{0:X2}", baSerialNumberBuffer[i]));
                }

                return sbSerialNumber.ToString();
            }
        }

        /// <summary>
        /// MD5 hash algorithm
        /// </summary>
        /// <param name="input">Incoming string to be hashed</param>
        /// <returns>MD5 hash</returns>
        public string Hash(string input)
        {
            // The result is the first 10 hex digits of the MD5 of the UTF-8 bytes, uppercased. For
            // example, a digest starting 0a1b2c3d4e5f gives 0A1B2C3D4E.
            System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();
            byte[] bytes = encoder.GetBytes(input);

            System.Security.Cryptography.MD5CryptoServiceProvider md5Provider = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] bytHash = md5Provider.ComputeHash(bytes);

            string sOutput = "";

            for (int i = 0; i < bytHash.Length; i++)
            {
                // Convert.ToString(byte, 16) drops the leading zero, so 10 becomes "a". The
                // padding restores "0a" and keeps every byte at two characters.
                sOutput += System.Convert.ToString(bytHash[i], 16).PadLeft(2, '0');
            }

            // An MD5 digest is always 16 bytes, so the string already has 32 characters and
            // PadLeft changes nothing. Substring(0, 10) relies on that length.
            return sOutput.PadLeft(32, '0').Substring(0, 10).ToUpper();
        }

        /// <summary>
        /// Private key that is derived from the device ID and the application data
        /// </summary>
        /// <returns>The private key</returns>
        public string GetPrivateKey()
        {
            // The private key depends on the device ID, product name and version. A different
            // version string therefore yields a different key.
            return Hash(GetDeviceId() + productData[0] + productData[1]);
        }

        /// <summary>
        /// Compares received license key with the generated private key.
        /// </summary>
        /// <param name="key">License key to be checked</param>
        /// <returns>Validiness check result</returns>
        public bool IsKeyValid(string key)
        {
            // Any exception along the way, such as an offset out of range in GetDeviceId, counts
            // as an invalid key.
            try
            {
                // This is a second hashing round. The private key and the product name are
                // lowercased first, but the version is not.
                string hash = Hash(GetPrivateKey().ToLower() + productData[0].ToLower() + productData[1]);
                // Only 6 hex digits are kept, in lowercase. The comparison below is
                // case-sensitive, so a key written in uppercase does not match.
                hash = hash.Substring(0, 6).ToLower();

                if (hash == key) {return true;} else {return false;}
            }
            catch
            {
                return false;
            }
        }
    }
}
