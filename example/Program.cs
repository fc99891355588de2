// The caller's part, in short: open the service on the install folder that the build made, read
// the simulated radio, change one setting, write it to the radio, save the codeplug to a file and
// open that file again.
using System;
using System.Collections;
using System.IO;
using System.Xml;
using constants;
using cpservices;
using stubs;

string installPath = Path.Combine(AppContext.BaseDirectory, "install");
var service = new CCPServices(ref installPath);
var radio = new SimulatedRadio();

string codeplug = string.Empty;
bool autoCorrected = false, passwordRequired = false;
service.ReadDevice(radio, ref codeplug, ref autoCorrected, null);
service.IsPasswordRequired(radio, (ushort)CCPTags.TargetedDevice.RADIO, ref passwordRequired);

string product = string.Empty, model = string.Empty;
service.GetProductInfo(ref product, ref model);
Console.WriteLine($"Read {product}, serial {Setting(service, "MD_SERIALNUM")}");
Print("radio", service);

string update = "<UPDATES><RWS_TOT ListID=\"0\" Applicable=\"Enabled\">120</RWS_TOT></UPDATES>";
service.ModifyItem(ref update);
service.WriteDevice(radio, null, false);
Console.WriteLine("Wrote time-out 120 s to the radio");

var again = new CCPServices(ref installPath);
again.ReadDevice(radio, ref codeplug, ref autoCorrected, null);
again.IsPasswordRequired(radio, (ushort)CCPTags.TargetedDevice.RADIO, ref passwordRequired);
Print("radio again", again);

string file = Path.Combine(Path.GetTempPath(), "example-codeplug.lmx");
again.WriteArchive(file);
again.Close();
Console.WriteLine($"Saved {file}");

var opened = new CCPServices(ref installPath);
opened.ReadArchive(file);
// Any target other than the radio asks the opened file for its password.
opened.IsPasswordRequired(null, 1, ref passwordRequired);
Print("file", opened);
opened.Close();

static string Setting(CCPServices service, string tag, int listId = 0)
{
	string xml = string.Empty;
	service.RetrieveItem(new ArrayList { tag }, new ArrayList { listId }, new ArrayList { -1 }, ref xml);
	var doc = new XmlDocument();
	doc.LoadXml(xml);
	return doc.DocumentElement.FirstChild.InnerText;
}

static void Print(string source, CCPServices service)
{
	Console.WriteLine($"  {source}: time-out {Setting(service, "RWS_TOT")} s, key beep {Setting(service, "RWS_KEYBEEP")}, " +
		$"channel 1 {Setting(service, "CH_ALIAS")} at {Setting(service, "CH_RXFREQ")} MHz, call 1 {Setting(service, "RWS_CALLALIAS")}");
}
