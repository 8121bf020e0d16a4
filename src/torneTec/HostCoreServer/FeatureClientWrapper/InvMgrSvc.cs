/*
 * Wraps the native system inventory API: deleting handles and trees, and converting a native
 * inventory tree into an XML stream. ConvertInventory creates a MemoryStream and an XmlWriter on
 * it. It then lets InventoryConverter walk the tree depth first through Module1.DsInv_ calls, and
 * finally flushes and rewinds the stream for the caller. Native read failures become
 * InvalidOperationException inside the converter. ConvertInventory, like DeleteInvAddress and
 * DeleteDsInvTree, turns such exceptions into a FeatureCallResult. Control characters are stripped
 * from text before it enters the XML.
 */
using System;

namespace torneTec.HostCoreServer.FeatureClientWrapper {
    using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio;
    using torneTec.HostCoreServer.HardwareDeviceAccess.RTLibConnection.Scalexio.Feature;
    using System.Diagnostics;
    using System.IO;
    using System.Xml;
    using System.Text.RegularExpressions;

    public abstract class InvMgrConst {
        public const uint FCW_EventID_InventoryChange = 0x1600001u;
    }

    public class InvMgrSvc {
        #region system_inventory interface

        /// <summary>
        /// Unlike the other two deletes, this has no try block. The native code from Module1.cvg
        /// becomes the result, and any exception propagates to the caller.
        /// </summary>
        public static unsafe FeatureCallResult DeleteRootHandle(IntPtr errorList, IntPtr invRootHandle) {
            return new FeatureCallResult(Module1.cvg(Module1.cvh(), (DsCErrorListPool*)errorList.ToPointer(), (DsCInventoryRootHandle*)invRootHandle.ToPointer()));
        }
        public static unsafe FeatureCallResult DeleteInvAddress(IntPtr errorList, IntPtr dsInvAddress) {
            // A null pointer skips the native call, so IntPtr.Zero reports success. Otherwise
            // Module1.crr receives the address and 1u. Any exception is returned inside the result
            // instead of being thrown.
            try {
                DsCInventoryAddress* invAddress = (DsCInventoryAddress*)dsInvAddress.ToPointer();
                if (invAddress != null) {
                    Module1.crr(invAddress, 1u);
                }
            }
            catch (Exception ex) {
                return new FeatureCallResult(ex);
            }
            return new FeatureCallResult();
        }
        public static unsafe FeatureCallResult DeleteDsInvTree(IntPtr errorList, IntPtr dsInvTreeItem) {
            try {
                // There is no null test here; the pointer goes to Module1.cvf as given.
                Module1.cvf(Module1.cvh(), (DsCInventoryItem*)dsInvTreeItem.ToPointer());
            } catch (Exception ex) {
                return new FeatureCallResult(ex);
            }
            return new FeatureCallResult();
        }
        public static unsafe FeatureCallResult ConvertInventory(IntPtr errorList, IntPtr dsInvTreeItem, ref Stream mgtInvStream) {
            DsCErrorListPool* errList = (DsCErrorListPool*)errorList.ToPointer();
            try {
                // The stream is assigned first, so after an exception the caller's variable holds
                // a partly written stream that was not rewound. With CheckCharacters off the
                // writer does not reject characters; RemoveInvalidChars filters them instead.
                mgtInvStream = new MemoryStream();
                XmlWriterSettings xmlSettings = new XmlWriterSettings()
                {
                    CheckCharacters = false
                };
                XmlWriter xmlWriter = XmlWriter.Create(mgtInvStream, xmlSettings);
                InventoryConverter converter = new InventoryConverter(xmlWriter);
                converter.ParseItem(errList, (DsCInventoryItem*)dsInvTreeItem.ToPointer());
                // Flush moves buffered output into the stream; without it the caller could read a
                // truncated document. Rewinding then lets reading start at the first byte.
                xmlWriter.Flush();
                mgtInvStream.Position = 0;
            }
            catch (Exception ex) {
                return new FeatureCallResult(ex);
            }
            return new FeatureCallResult();
        }
        #endregion
    }

    public partial class InventoryConverter {

        public InventoryConverter(XmlWriter xmlWriter) {
            writer = xmlWriter;
        }

        /// <summary>
        /// Writes the item as an element named after it: each parameter as an element with its
        /// eight data, then the child items the same way. A failed native read throws.
        /// </summary>
        public unsafe void ParseItem(DsCErrorListPool* errList, DsCInventoryItem* item) {
            sbyte* itemName;
            uint parameterCount, childCount;
            // One call yields the item name and both counts, and the counts bound the two loops
            // below.
            CheckNativeResult(Module1.DsInv_getItem(errList, item, &itemName, &parameterCount, &childCount));
            this.writer.WriteStartElement(RemoveInvalidChars(ToText(itemName)));
            for (uint position = 0; position < parameterCount; position++) {
                sbyte* name, unit, typeName, value, description;
                uint index;
                int isModifiable, type, relevance;
                CheckNativeResult(Module1.DsInv_getParameter(errList, item, position, &name, &index, &isModifiable,
                    &unit, &type, &typeName, &value, &description, &relevance));
                this.writer.WriteStartElement(RemoveInvalidChars(ToText(name)));
                // The attributes must come before the value elements, because XmlWriter throws
                // when an attribute is started after element content.
                WriteXmlAttribute(INDEX, index);
                WriteXmlAttribute(ISMODIFIABLE, isModifiable != 0);
                WriteXmlAttribute(UNIT, ToText(unit));
                WriteXmlAttribute(TYPE, type);
                WriteXmlAttribute(TYPENAME, ToText(typeName));
                WriteXmlValue(VALUE, ToText(value));
                WriteXmlValue(DESCRIPTION, ToText(description));
                WriteXmlValue(RELEVANCE, relevance);
                this.writer.WriteEndElement();
            }
            // Children are written after the parameters and recurse, so nesting depth in the XML
            // equals depth in the tree. One writer serves every level.
            for (uint position = 0; position < childCount; position++) {
                DsCInventoryItem* child;
                CheckNativeResult(Module1.DsInv_getChild(errList, item, position, &child));
                ParseItem(errList, child);
            }
            this.writer.WriteEndElement();
        }

        /// <summary>
        /// The native inventory holds its texts as UTF-8 C strings.
        /// </summary>
        private static unsafe string ToText(sbyte* text) {
            return CvtlTypeConverter.ToManagedString(text, StringEncoding.SE_UTF8);
        }

        private static void CheckNativeResult(int result) {
            // Any nonzero code aborts the whole conversion; ConvertInventory catches the
            // exception.
            if (result != 0) {
                throw new InvalidOperationException($"Reading the native inventory failed with code {result}.");
            }
        }

        private void WriteXmlValue(string name, object value) {
            this.writer.WriteStartElement(RemoveInvalidChars(name));
            this.writer.WriteString(RemoveInvalidChars(value.ToString()));
            this.writer.WriteEndElement();
        }

        private void WriteXmlAttribute(string name, object value) {
            this.writer.WriteStartAttribute(RemoveInvalidChars(name));
            this.writer.WriteString(RemoveInvalidChars(value.ToString()));
            this.writer.WriteEndAttribute();
        }

        private static readonly Regex invalidChars = new Regex("[\\x00-\\x08\\x0B-\\x0C\\x0E-\\x1F\\x7F]");

        private string RemoveInvalidChars(string input) {
            // Testing first returns unchanged input as is and logs only real replacements.
            // Debug.WriteLine has an effect only in debug builds.
            if (invalidChars.IsMatch(input)) {
                var corrected = invalidChars.Replace(input, "");
                Debug.WriteLine($"[FeatureClientWrapper] Invalid chars in inventory: Replace \"{input}\" by \"{corrected}\".");
                return corrected;
            }
            return input;
        }

        /// <summary>
        /// These constants name the attributes and elements in the XML, so changing one changes the
        /// output format.
        /// </summary>
        private const string INDEX = "INDEX";
        private const string ISMODIFIABLE = "ISMODIFIABLE";
        private const string UNIT = "UNIT";
        private const string TYPE = "TYPE";
        private const string TYPENAME = "TYPENAME";
        private const string VALUE = "VALUE";
        private const string DESCRIPTION = "DESCRIPTION";
        private const string RELEVANCE = "RELEVANCE";

        private XmlWriter writer;
    }
}
