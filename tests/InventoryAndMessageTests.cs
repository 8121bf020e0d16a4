/*
 * Builds inventory trees and addresses through the simulated native calls, converts a tree to XML
 * with InvMgrSvc and checks the elements and attributes written. It then checks that deleted
 * inventory data can no longer be used. Each item keeps its texts as UTF-8 C strings that are
 * freed with it, so a tree is deleted once at the end. Message submission is checked through the
 * text that MessageConverterSvc returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using torneTec.Common.MessageHandler;
using torneTec.HostCoreServer.FeatureClientWrapper;
using Xunit;

namespace FeatureClientWrapper.Tests
{
    /// <summary>
    /// Inventory conversion and release, and message submission.
    /// </summary>
    public unsafe class InventoryAndMessageTests
    {
        [Fact]
        public void ConvertInventory_WritesItemsParametersAndChildren_WithoutControlCharacters()
        {
            using (SystemConnection connection = new SystemConnection())
            {
                DsCInventoryItem* system, board;
                // A null parent makes System the root; Board is created under it and so appears as
                // its child element.
                Module1.DsInv_createItem(connection.ErrList, null, "System", &system);
                // The value holds a control character, which the conversion is expected to drop,
                // leaving "Bench 1" in the XML.
                Module1.DsInv_addParameter(connection.ErrList, system, "Name", 0, true, "", 1, "String", "Bench\u0001 1", "Name", 2);
                Module1.DsInv_createItem(connection.ErrList, system, "Board", &board);
                Module1.DsInv_addParameter(connection.ErrList, board, "Voltage", 3, false, "V", 2, "Double", "3.3", "Supply", 1);

                Stream stream = null;
                Assert.True(InvMgrSvc.ConvertInventory(connection.ErrorList, (IntPtr)system, ref stream).Succeeded);
                XElement root = XDocument.Load(stream).Root;

                Assert.Equal("System", root.Name.LocalName);
                Assert.Equal("Bench 1", root.Element("Name").Element("VALUE").Value);
                XElement voltage = root.Element("Board").Element("Voltage");
                // Index, modifiability, unit, type and type name are expected as attributes;
                // value, description and relevance as child elements.
                Assert.Equal(new[] { "3", "False", "V", "2", "Double" },
                    new[] { "INDEX", "ISMODIFIABLE", "UNIT", "TYPE", "TYPENAME" }.Select(name => voltage.Attribute(name).Value));
                Assert.Equal(new[] { "3.3", "Supply", "1" },
                    new[] { "VALUE", "DESCRIPTION", "RELEVANCE" }.Select(name => voltage.Element(name).Value));

                InvMgrSvc.DeleteDsInvTree(connection.ErrorList, (IntPtr)system);
            }
        }

        [Fact]
        public void InventoryData_IsFreed_ZeroAddressSucceeds()
        {
            using (SystemConnection connection = new SystemConnection())
            {
                DsCInventoryItem* item;
                Module1.DsInv_createItem(connection.ErrList, null, "System", &item);
                Assert.True(InvMgrSvc.DeleteDsInvTree(connection.ErrorList, (IntPtr)item).Succeeded);
                Stream stream = null;
                // The tree is already deleted, so converting it again must fail rather than
                // succeed.
                Assert.False(InvMgrSvc.ConvertInventory(connection.ErrorList, (IntPtr)item, ref stream).Succeeded);

                DsCInventoryAddress* address;
                DsCInventoryAddress copy, second;
                Module1.DsInv_createAddress(connection.ErrList, "System/Board", &address);
                // The copy is made before the address is deleted, so it must stay usable
                // afterwards.
                DsCInventoryAddress.CopyAddress(&copy, address);
                Assert.True(InvMgrSvc.DeleteInvAddress(connection.ErrorList, (IntPtr)address).Succeeded);
                IntPtr freed = (IntPtr)address, target = (IntPtr)(&second);
                // Copying from the deleted address is expected to throw AccessViolationException.
                Assert.Throws<AccessViolationException>(() =>
                    DsCInventoryAddress.CopyAddress((DsCInventoryAddress*)target, (DsCInventoryAddress*)freed));
                DsCInventoryAddress.CopyAddress(&second, &copy);
                DsCInventoryAddress.ReleaseAddress(&copy);
                DsCInventoryAddress.ReleaseAddress(&second);

                // A zero address is expected to succeed as a call with nothing to free.
                Assert.True(InvMgrSvc.DeleteInvAddress(connection.ErrorList, IntPtr.Zero).Succeeded);
            }
        }

        [Fact]
        public void SubmitMessage_ReturnsHandlerText_RefusedGivesEmpty()
        {
            // The returned text is expected to hold both the message text and its source.
            string text = MessageConverterSvc.SubmitMessage(new BaseMessage(3, 1, "Tests", "Application stopped."));
            Assert.Contains("Application stopped.", text);
            Assert.Contains("Tests", text);

            // A message with empty text is expected to be refused, which gives an empty string
            // rather than null.
            Assert.Equal(string.Empty, MessageConverterSvc.SubmitMessage(new BaseMessage(3, 1, "Tests", "")));
        }
    }
}
