using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using constants;
using stubs;
using Xunit;

// The library keeps static state (CCPTags), as a single caller's library does: the tests run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cpservices.Tests
{
    /// <summary>
    /// The install folder that the build made beside the tests, and the caller's steps that the
    /// tests share: open the service, read a radio, look a value up.
    /// </summary>
    static class Install
    {
        public const ushort RADIO = (ushort)CCPTags.TargetedDevice.RADIO;
        public const ushort ARCHIVE = 1;

        public static string Folder => Path.Combine(AppContext.BaseDirectory, "install");

        public static CCPServices Open()
        {
            string folder = Folder;
            return new CCPServices(ref folder);
        }

        /// <summary>
        /// Opens a service, reads the radio and asks for its password, as the caller does.
        /// </summary>
        public static CCPServices Read(SimulatedRadio radio)
        {
            CCPServices service = Open();
            string xml = string.Empty;
            bool autoCorrect = false;
            service.ReadDevice(radio, ref xml, ref autoCorrect, null);
            bool required = false;
            service.IsPasswordRequired(radio, RADIO, ref required);
            return service;
        }

        /// <summary>
        /// A second radio of the same model, with its own serial number in its identity and image.
        /// </summary>
        public static SimulatedRadio SecondRadio()
        {
            var radio = new SimulatedRadio();
            string serial = "523TNA0002";
            int at = radio.Image.AsSpan().IndexOf(Encoding.ASCII.GetBytes(radio.SerialNumber));
            Encoding.ASCII.GetBytes(serial).CopyTo(radio.Image, at);
            radio.SerialNumber = serial;
            return radio;
        }

        public static XmlDocument Retrieve(CCPServices service, string tag, int listId = -1, int listLetId = -1)
        {
            string xml = string.Empty;
            service.RetrieveItem(new ArrayList { tag }, new ArrayList { listId }, new ArrayList { listLetId }, ref xml);
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        public static string Value(CCPServices service, string tag, int listId = 0, int listLetId = -1)
        {
            return Retrieve(service, tag, listId, listLetId).DocumentElement.FirstChild.InnerText;
        }

        public static void Modify(CCPServices service, string tag, string value, int listId = 0)
        {
            string buffer = $"<UPDATES><{tag} ListID=\"{listId}\" Applicable=\"Enabled\">{value}</{tag}></UPDATES>";
            service.ModifyItem(ref buffer);
        }
    }
}
