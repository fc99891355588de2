/*
 * Tests the editing calls of a service read from the factory radio: retrieve, modify, add, delete,
 * move, paste, undo and redo, and transactions. Each test gets a new instance and its own factory
 * codeplug. The tests check both the returned XML buffers and the quantity settings, such as
 * RWS_CALLLISTMEMQTY, that the services keep in step with the lists.
 */
using System.Collections;
using System.Linq;
using System.Xml;
using custom_exception;
using stubs;
using Xunit;
using static cpservices.Tests.Install;

namespace cpservices.Tests
{
    public class EditTests
    {
        readonly CCPServices service = Read(new SimulatedRadio());

        /// <summary>
        /// Each child of the returned root element holds one item; this keeps only their texts, in
        /// document order.
        /// </summary>
        string[] Texts(string tag, int listId = -1, int listLetId = -1) =>
            Retrieve(service, tag, listId, listLetId).DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText).ToArray();

        string[] ChannelOrder()
        {
            string document = string.Empty;
            service.GetDocument(ref document);
            var doc = new XmlDocument();
            doc.LoadXml(document);
            // The XPath gives all channel aliases in the order the document holds the channels,
            // which is the channel order that Move changes.
            return doc.SelectNodes("//CHANNEL/CH_ALIAS").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        [Fact]
        public void RetrieveByTagByListAndByListlet()
        {
            // List id -1 returns the tag from every list, so both calls of the factory codeplug
            // come back.
            Assert.Equal(new[] { "OFFICE", "DEPOT" }, Texts("RWS_CALLALIAS"));
            XmlNode call = Retrieve(service, "CALL", 1).DocumentElement.FirstChild;
            Assert.Equal("DEPOT", call["RWS_CALLALIAS"].InnerText);
            // List 0 with listlet 1 selects the second member of the first scan list, which holds
            // channel 1.
            Assert.Equal(new[] { "1" }, Texts("RWS_SLSCANCH", 0, 1));

            // The model has no phone, so its channel switch is not available.
            XmlNode phone = Retrieve(service, "CH_PHONEEN", 0).DocumentElement.FirstChild;
            Assert.Equal("NA", phone.Attributes["Applicable"].Value);

            string memory = "CS_AVAIL_MEMORY";
            // With empty lists, the buffer's text is read as the tag to fetch, and the buffer is
            // then replaced by the answer.
            service.RetrieveItem(new ArrayList(), new ArrayList(), new ArrayList(), ref memory);
            Assert.Equal("<UPDATES><CS_AVAIL_MEMORY>0</CS_AVAIL_MEMORY></UPDATES>", memory);
        }

        [Fact]
        public void ModifyStoresDefaultsAndUpdatesDependents()
        {
            Modify(service, "RWS_KEYBEEP", "OFF");
            Assert.Equal("OFF", Value(service, "RWS_KEYBEEP"));

            // 125 is off the 10 s step of the time-out: the range default comes back instead.
            string buffer = "<UPDATES><RWS_TOT ListID=\"0\" Applicable=\"Enabled\">125</RWS_TOT></UPDATES>";
            // ModifyItem writes its result back into the buffer, so a caller must read the buffer
            // again to see the stored value.
            service.ModifyItem(ref buffer);
            Assert.Contains(">60</RWS_TOT>", buffer);
            Assert.Equal("60", Value(service, "RWS_TOT"));

            // No time-out leaves its warning time without meaning.
            buffer = "<UPDATES><RWS_TOT ListID=\"0\" Applicable=\"Enabled\">0</RWS_TOT></UPDATES>";
            // The same buffer also carries dependent items changed by the edit: here RWS_TOWT is
            // marked Disabled.
            service.ModifyItem(ref buffer);
            Assert.Contains("<RWS_TOWT Applicable=\"Disabled\"", buffer);
            Assert.Equal("Disabled", Retrieve(service, "RWS_TOWT", 0).DocumentElement.FirstChild.Attributes["Applicable"].Value);
        }

        [Fact]
        public void DuplicateAliasAndFullListAreRefused()
        {
            // Channel 1 (CH2) cannot take the alias CH1 of channel 0; the edit is refused and the
            // old alias stays.
            var e = Assert.Throws<CCustomException>(() => Modify(service, "CH_ALIAS", "CH1", 1));
            Assert.Equal(1089u, e.ErrorID);
            Assert.Equal("CH2", Value(service, "CH_ALIAS", 1));

            var fifteen = new ArrayList(Enumerable.Repeat<object>(0, 15).ToArray());
            ArrayList added = null;
            // Fifteen new calls do not fit in memory, so none is added and the quantity stays at
            // 2.
            e = Assert.Throws<CCustomException>(() => service.Add("CALL", fifteen, ref added));
            Assert.Equal((uint)CCustomException.HRESULT.CCPS_ERR_NO_MEM_AVAIL, e.ErrorID);
            Assert.Equal("2", Value(service, "RWS_CALLLISTMEMQTY"));
        }

        [Fact]
        public void AddPutsNewCallsAndScanMembersInTheLists()
        {
            var listIds = new ArrayList { 0, 0 };
            ArrayList added = null;
            service.Add("CALL", listIds, ref added);
            // The new calls get the next free ids after the existing 0 and 1, and the quantity
            // goes from 2 to 4.
            Assert.Equal(new object[] { 2, 3 }, added.ToArray());
            Assert.Equal(4, Texts("CALL").Length);
            Assert.Equal(new[] { "0" }, Texts("RWS_CALLNUMBER", 3));
            Assert.Equal("4", Value(service, "RWS_CALLLISTMEMQTY"));

            var member = new ArrayList { 2 };
            // For SCANCH the ref list is both input and output: it names channel 2 on the way in
            // and returns the new listlet 2 of scan list 0.
            service.Add("SCANCH", new ArrayList { 0 }, ref member);
            Assert.Equal(new object[] { 2 }, member.ToArray());
            Assert.Equal(new[] { "2" }, Texts("RWS_SLSCANCH", 0, 2));
            Assert.Equal("3", Value(service, "RWS_SLSMQTY"));
        }

        [Fact]
        public void DeleteTakesCallsAndScanMembersOut()
        {
            service.Delete("CALL", new ArrayList { 1 }, new ArrayList());
            Assert.Equal(new[] { "OFFICE" }, Texts("RWS_CALLALIAS"));
            Assert.Equal("1", Value(service, "RWS_CALLLISTMEMQTY"));

            // Deleting listlet 0 of scan list 0 leaves only the member that holds channel 1.
            service.Delete("SCANCH", new ArrayList { 0 }, new ArrayList { 0 });
            Assert.Equal(new[] { "1" }, Texts("RWS_SLSCANCH"));
            Assert.Equal("1", Value(service, "RWS_SLSMQTY"));
        }

        [Fact]
        public void MoveTakesAChannelToAnotherPosition()
        {
            // Channel 0 (CH1) moves to position 2. Order CH1, CH2, REPEATER, CH4 becomes CH2,
            // REPEATER, CH1, CH4, as the channels after it shift up by one.
            service.Move("CHANNEL", 0, 2, 0, 0);
            Assert.Equal(new[] { "CH2", "REPEATER", "CH1", "CH4" }, ChannelOrder());
        }

        [Fact]
        public void PasteAddsACallAndOverwritesAChannel()
        {
            CCPServices source = Read(new SimulatedRadio());
            Modify(source, "RWS_CALLALIAS", "YARD", 1);
            string call = Retrieve(source, "CALL", 1).OuterXml;
            int added = -1;
            // With -1 as the index, the call is appended and the index comes back as 2.
            service.PasteItem(ref added, ref call, "CALL", false, false);
            Assert.Equal(2, added);
            Assert.Equal(new[] { "OFFICE", "DEPOT", "YARD" }, Texts("RWS_CALLALIAS"));
            Assert.Equal("3", Value(service, "RWS_CALLLISTMEMQTY"));

            string channel = Retrieve(source, "CHANNEL", 2).OuterXml;
            int target = 0;
            // Pasting onto channel 0 copies the source channel's frequency and code, but the
            // target keeps its alias CH1.
            service.PasteItem(ref target, ref channel, "CHANNEL", false, false);
            Assert.Equal("440.100000", Value(service, "CH_RXFREQ"));
            Assert.Equal("DPL_025N", Value(service, "CH_RXDPLCODE"));
            Assert.Equal("CH1", Value(service, "CH_ALIAS"));
        }

        [Fact]
        public void UndoAndRedoOneLevel()
        {
            Modify(service, "RWS_TOT", "120");
            service.Undo();
            Assert.Equal("60", Value(service, "RWS_TOT"));
            service.Redo();
            Assert.Equal("120", Value(service, "RWS_TOT"));
            ushort undo = 0, redo = 0;
            service.GetUndoRedoLevel(ref undo, ref redo);
            // After one undo and one redo, one level is left to undo and one to redo.
            Assert.Equal((1, 1), (undo, redo));
        }

        [Fact]
        public void EditsInATransactionAreUndoneAsOne()
        {
            // The two edits, with EndUpdates called between them, are committed as one
            // transaction, so a single Undo reverts both.
            service.BeginTransaction();
            Modify(service, "RWS_TOT", "120");
            service.EndUpdates();
            Modify(service, "RWS_KEYBEEP", "OFF");
            service.CommitTransaction();

            service.Undo();
            Assert.Equal("60", Value(service, "RWS_TOT"));
            Assert.Equal("ON", Value(service, "RWS_KEYBEEP"));
        }
    }
}
