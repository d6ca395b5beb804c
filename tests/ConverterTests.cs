/*
 * Checks Converter, which writes a list of objects as an ADO XML recordset file: each test writes
 * to a temporary file, then reads back the schema's column names and the z:row elements. Each test
 * uses one special condition. None writes every property after an empty tSID key. ForChromebooks
 * keys rows on DeviceId and replaces the location text with a choice ID from the project's
 * Location field. ForMicrosoftGraphUsers keeps a fixed list of Graph user fields. An empty list
 * must be logged as an error and write no file, and the assembly-wide attribute runs tests one at
 * a time because they share Console.Error and environment variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Google.Apis.Admin.Directory.directory_v1.Data;
using MqCenCore;
using VNDBUtils;
using VNDBUtils.DataObjects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XMLImporter.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// These must match the namespace URIs that the recordset's Save writes, or Descendants
        /// finds no AttributeType or row elements and every assertion sees empty arrays.
        /// </summary>
        private static readonly XNamespace S = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882";
        private static readonly XNamespace Z = "#RowsetSchema";

        // Converts the objects into a file and reads back its field names and rows.
        private static (string[] Fields, XElement[] Rows) Convert<T>(Converter converter, IList<T> objects)
        {
            // A new GUID name per call keeps tests from reading each other's output, and the file
            // is deleted once parsed, so only the loaded XML is returned.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            converter.ConvertToVNXML(file, objects);
            var xml = XDocument.Load(file);
            File.Delete(file);
            return (xml.Descendants(S + "AttributeType").Select(type => (string)type.Attribute("name")).ToArray(),
                    xml.Descendants(Z + "row").ToArray());
        }

        [Fact]
        public void None_WritesEveryPropertyOfEachObject()
        {
            var devices = new List<MobileDevice>
            {
                new MobileDevice { DeviceId = "m-1", Email = new List<string> { "ann@example.com", "a2@example.com" }, Model = "Pixel 8", Status = "APPROVED" },
                new MobileDevice { DeviceId = "m-2", Email = new List<string> { "bob@example.com" }, Model = "iPhone", Status = null },
            };

            var (fields, rows) = Convert(new Converter(XMLConverterSpecialCondition.None), devices);

            // tSID always comes first, then the properties in declaration order. Row 0 has no tSID
            // attribute because None gives it no value and Save leaves out null values. The Email
            // list of two addresses keeps only its first, and a null Status is written as ""
            // rather than left out.
            Assert.Equal(new[] { "tSID", "DeviceId", "Email", "Model", "Status" }, fields);
            Assert.Equal(2, rows.Length);
            Assert.Null(rows[0].Attribute("tSID"));
            Assert.Equal("ann@example.com", (string)rows[0].Attribute("Email"));
            Assert.Equal("Pixel 8", (string)rows[0].Attribute("Model"));
            Assert.Equal("m-2", (string)rows[1].Attribute("DeviceId"));
            Assert.Equal("", (string)rows[1].Attribute("Status"));
        }

        [Fact]
        public void ForChromebooks_KeysOnDeviceIdAndLooksUpTheLocation()
        {
            var project = new VNProject();
            // Short_Name "Lab" maps to ID 9, so device c-1 gets "9". "Attic" matches no choice and
            // becomes "0".
            project.Fields.Add(new VNField { Name = "Location", Choices = { new ChoiceValue { ID = 3, ["Short_Name"] = "HQ-1" }, new ChoiceValue { ID = 9, ["Short_Name"] = "Lab" } } });
            var synced = new DateTime(2026, 11, 2, 8, 15, 0);
            var devices = new List<ChromeOsDevice>
            {
                new ChromeOsDevice { DeviceId = "c-1", SerialNumber = "SN1", AnnotatedLocation = "Lab", LastSync = synced },
                new ChromeOsDevice { DeviceId = "c-2", SerialNumber = "SN2", AnnotatedLocation = "Attic" },
            };

            var (_, rows) = Convert(new Converter(project, XMLConverterSpecialCondition.ForChromebooks), devices);

            Assert.Equal("c-1", (string)rows[0].Attribute("tSID"));
            Assert.Equal("9", (string)rows[0].Attribute("AnnotatedLocation"));
            // The expectation is built with ToShortDateString, so it holds under whatever culture
            // runs the test.
            Assert.Equal(synced.ToShortDateString(), (string)rows[0].Attribute("LastSync"));
            Assert.Equal("0", (string)rows[1].Attribute("AnnotatedLocation"));
        }

        /// <summary>
        /// Department is a property the converter does not keep, so the test can show that it is
        /// dropped.
        /// </summary>
        public class GraphUser
        {
            public List<string> BusinessPhones { get; set; }
            public string DisplayName { get; set; }
            public string GivenName { get; set; }
            public string Mail { get; set; }
            public string Surname { get; set; }
            public string UserPrincipalName { get; set; }
            public string Id { get; set; }
            public string JobTitle { get; set; }
            public string MobilePhone { get; set; }
            public string OfficeLocation { get; set; }
            public string Department { get; set; }
        }

        [Fact]
        public void ForMicrosoftGraphUsers_KeepsTheGraphFieldsAndKeysOnId()
        {
            var users = new List<GraphUser>
            {
                new GraphUser { Id = "u-1", BusinessPhones = new List<string> { "+1 555 0100", "+1 555 0101" }, DisplayName = "Ann Lee", Mail = "ann@example.com", Department = "Sales" },
            };

            var (fields, rows) = Convert(new Converter(XMLConverterSpecialCondition.ForMicrosoftGraphUsers), users);

            // Only these Graph fields become columns, in this order, with tSID taken from Id.
            // BusinessPhones keeps its first number, as Email did under None.
            Assert.Equal(new[] { "tSID", "BusinessPhones", "DisplayName", "GivenName", "Mail", "Surname", "UserPrincipalName", "Id", "JobTitle", "MobilePhone", "OfficeLocation" }, fields);
            Assert.Equal("u-1", (string)rows.Single().Attribute("tSID"));
            Assert.Equal("+1 555 0100", (string)rows[0].Attribute("BusinessPhones"));
            Assert.Null(rows[0].Attribute("Department"));
        }

        [Fact]
        public void EmptyList_WritesNoFileAndLogsTheError()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // Capture swaps Console.Error, where the event log writes. The
            // ArgumentOutOfRangeException must be caught and logged inside the converter, since a
            // throw would fail the test here.
            var log = ErrorLog.Capture(() => new Converter(XMLConverterSpecialCondition.None).ConvertToVNXML(file, new List<MobileDevice>()));

            Assert.False(File.Exists(file));
            Assert.Contains("ArgumentOutOfRangeException", log);
        }
    }
}
