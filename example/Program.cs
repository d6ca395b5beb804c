// The library's caller in short: lists the Directory server stand-in's devices and users, converts the
// Chrome OS devices into an ADO XML recordset file and starts the import tool stand-in with a rule id.
// It works in its output folder, where the build puts directory.json and MqAccounts.sh.
using System;
using System.IO;
using MqCenCore;
using Stubs;
using VNDBUtils;
using VNDBUtils.DataObjects;
using XMLImporter;

Directory.SetCurrentDirectory(AppContext.BaseDirectory);
const string address = "http://127.0.0.1:18930/";
using var server = new DirectoryServer(address, "directory.json");
Environment.SetEnvironmentVariable("DIRECTORY_API_URI", address);

const string user = "admin@example.com";
await new EFDataStore().StoreAsync(user, new Google.Apis.Auth.OAuth2.Responses.TokenResponse { AccessToken = "example-token", ExpiresInSeconds = 3600, IssuedUtc = DateTime.UtcNow });
var manager = new Manager(user, "example-api-key");
var chromebooks = await manager.GetChromeOsDevices();
foreach (var device in chromebooks)
{
    Console.WriteLine($"Chrome OS device {device.SerialNumber} ({device.DeviceId}) at {device.AnnotatedLocation}, last sync {device.LastSync:u}");
}
foreach (var device in await manager.GetMobileDevices())
{
    Console.WriteLine($"Mobile device {device.DeviceId}: {device.Model}, {string.Join(", ", device.Email)}");
}
foreach (var directoryUser in manager.GetUsers())
{
    Console.WriteLine($"User {directoryUser.Id}: {directoryUser.PrimaryEmail}");
}

var project = new VNProject();
project.Fields.Add(new VNField { Name = "Location", Choices = { new ChoiceValue { ID = 1, ["Short_Name"] = "HQ" }, new ChoiceValue { ID = 2, ["Short_Name"] = "LAB" } } });
var file = Path.GetFullPath("chromebooks.xml");
new Converter(project, XMLConverterSpecialCondition.ForChromebooks).ConvertToVNXML(file, chromebooks);
Console.WriteLine("Wrote " + file);

const string tool = @"C:\Program Files (x86)\ExampleVendor\ConnectTools\MqAccounts.exe";
File.Delete(tool);
File.CreateSymbolicLink(tool, Path.GetFullPath("MqAccounts.sh"));
await new ImportTool().Run("42");
