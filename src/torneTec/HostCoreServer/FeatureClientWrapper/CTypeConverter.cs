using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace torneTec.HostCoreServer.FeatureClientWrapper
{
    public static partial class CvtlTypeConverter
    {
        /// <summary>
        /// Code page 1252 is not built into this runtime; the provider makes it available once for
        /// both directions.
        /// </summary>
        static CvtlTypeConverter()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// converts a C-string to a managed string.
        /// </summary>
        /// <param name="p_primalString">pointer to a C-string</param>
        /// <param name="encoding">tells which character encoding is used in the C-string</param>
        /// <returns>converted managed string</returns>
        public static unsafe string ToManagedString(sbyte* p_primalString, StringEncoding encoding)
        {
            // relevantBytes is a byte count for every encoding, because the sbyte* string
            // constructor takes bytes. For UTF-16 it is twice the character count.
            int relevantBytes = GetRelevantBytes(p_primalString, encoding);

            switch (encoding)
            {
                case StringEncoding.SE_UTF8:
                    return new string(p_primalString, 0, relevantBytes, Encoding.UTF8);
                case StringEncoding.SE_UTF16:
                    return new string(p_primalString, 0, relevantBytes, Encoding.Unicode);
                case StringEncoding.SE_ASCII:
                    return new string(p_primalString, 0, relevantBytes, Encoding.ASCII);
                case StringEncoding.SE_LOCALE:
                    // Without an explicit encoding, this constructor decodes with the system
                    // default ANSI code page on .NET Framework.
                    return new string(p_primalString, 0, relevantBytes);
                case StringEncoding.SE_CP1252:
                    // Code page 1252 is Windows-1252.
                    return new string(p_primalString, 0, relevantBytes, Encoding.GetEncoding(1252));
                default:
                    return new string(p_primalString, 0, relevantBytes, Encoding.UTF7);
            }
        }

        /// <summary>
        /// Initialize a primal string with a managed one.
        /// </summary>
        /// <param name="primalString">native string to be initialized</param>
        /// <param name="managedString">.NET String that is used to initialize</param>
        /// <param name="encoding">tells which encoding is used in the primal string</param>
        public static unsafe void InitializePrimalString(std.PrimalString* primalString, string managedString, StringEncoding encoding)
        {
            // Reads the first 8 bytes of the native string as a long and passes them to the
            // overload by value.
            InitializePrimalString(*(long*)primalString, managedString, encoding);
        }

        /// <summary>
        /// Hands the managed string, encoded as ToManagedString decodes it, to the native string
        /// body at the given address.
        /// </summary>
        private static unsafe void InitializePrimalString(long primalString, string managedString, StringEncoding encoding)
        {
            byte[] bytes = GetEncoding(encoding).GetBytes(managedString);
            fixed (byte* p_bytes = bytes)
            {
                NativeMethods.AssignPrimalString((void*)primalString, p_bytes, bytes.Length);
            }
        }

        /// <summary>
        /// The byte count before the terminator: one zero byte, or for UTF-16 a zero 16-bit unit.
        /// </summary>
        private static unsafe int GetRelevantBytes(sbyte* p_primalString, StringEncoding encoding)
        {
            int relevantBytes = 0;
            if (encoding == StringEncoding.SE_UTF16)
            {
                while (((short*)p_primalString)[relevantBytes / 2] != 0)
                {
                    relevantBytes += 2;
                }
            }
            else
            {
                while (p_primalString[relevantBytes] != 0)
                {
                    relevantBytes++;
                }
            }
            return relevantBytes;
        }

        /// <summary>
        /// The encoding that ToManagedString decodes with; code page 0 is the one the string
        /// constructor takes without an explicit encoding.
        /// </summary>
        internal static Encoding GetEncoding(StringEncoding encoding)
        {
            switch (encoding)
            {
                case StringEncoding.SE_UTF8:
                    return Encoding.UTF8;
                case StringEncoding.SE_UTF16:
                    return Encoding.Unicode;
                case StringEncoding.SE_ASCII:
                    return Encoding.ASCII;
                case StringEncoding.SE_LOCALE:
                    return Encoding.GetEncoding(0);
                case StringEncoding.SE_CP1252:
                    return Encoding.GetEncoding(1252);
                default:
                    return Encoding.UTF7;
            }
        }
    }

    /// <summary>
    /// A list of managed strings that can be accessed either as managed list or as native pointer.
    /// </summary>
    public partial class StringListWrapper : IDisposable
    {
        /// <summary>
        /// The list is kept twice, as managed strings and as a native array of C strings. Count
        /// always reports the managed side.
        /// </summary>
        private List<string> managedList;
        private unsafe sbyte** primalList;
        private StringEncoding encoding;

        /// <summary>
        /// Builds the native array of NUL-terminated strings in the given encoding.
        /// </summary>
        public unsafe StringListWrapper(IEnumerable<string> strings, StringEncoding encoding)
        {
            this.managedList = new List<string>(strings);
            this.encoding = encoding;
            Encoding primalEncoding = CvtlTypeConverter.GetEncoding(encoding);
            primalList = (sbyte**)Marshal.AllocHGlobal(managedList.Count * sizeof(sbyte*));
            for (int i = 0; i < managedList.Count; i++)
            {
                byte[] bytes = primalEncoding.GetBytes(managedList[i]);
                // Two zero bytes end the string in every encoding, UTF-16 included.
                IntPtr primal = Marshal.AllocHGlobal(bytes.Length + 2);
                Marshal.Copy(bytes, 0, primal, bytes.Length);
                Marshal.WriteInt16(primal, bytes.Length, 0);
                primalList[i] = (sbyte*)primal;
            }
        }

        public IEnumerable<string> ManagedList
        {
            get
            {
                return managedList;
            }
        }

        public unsafe sbyte** PrimalList
        {
            get
            {
                return primalList;
            }
        }

        public int Count
        {
            get
            {
                return managedList.Count;
            }
        }

        private unsafe void DeletePrimalList()
        {
            if (primalList != null)
            {
                for (int i = 0; i < managedList.Count; i++)
                {
                    Marshal.FreeHGlobal((IntPtr)primalList[i]);
                }
                Marshal.FreeHGlobal((IntPtr)primalList);
                primalList = null;
            }
        }

        /// <summary>
        /// Exceptions are swallowed here so that Dispose never throws.
        /// </summary>
        private void ReleasePrimalList()
        {
            try
            {
                DeletePrimalList();
            }
            catch (Exception)
            {
                // An exception must never escape while releasing the native list.
            }
        }

        /// <summary>
        /// The native list is released only on an explicit Dispose call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleasePrimalList();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
