// Stand-in for ADO (ADODB), the Windows COM data library that no registry serves: a client-side
// recordset that keeps its rows in memory and saves them in ADO's XML persistence format.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ADODB
{
    public enum CursorLocationEnum { adUseClient = 3 }
    public enum CursorTypeEnum { adOpenUnspecified = -1, adOpenDynamic = 2 }
    public enum LockTypeEnum { adLockUnspecified = -1, adLockOptimistic = 3 }
    public enum DataTypeEnum { adVarChar = 200 }
    public enum FieldAttributeEnum { adFldUnspecified = -1 }
    public enum PersistFormatEnum { adPersistXML = 1 }

    public class Recordset
    {
        private readonly List<Dictionary<string, object>> _rows = new List<Dictionary<string, object>>();

        public object ActiveConnection { get; set; }
        public string Source { get; set; }
        public CursorLocationEnum CursorLocation { get; set; }
        public CursorTypeEnum CursorType { get; set; }
        public LockTypeEnum LockType { get; set; }
        public Fields Fields { get; } = new Fields();

        public void Open(object source, object activeConnection, CursorTypeEnum cursorType, LockTypeEnum lockType, int options)
        {
            Source = source as string;
        }

        /// <summary>
        /// This stub ignores both arguments and only clears the values. Real ADO also assigns the
        /// given values to the new record.
        /// </summary>
        public void AddNew(object fieldList, object values)
        {
            Fields.ForEach(field => field.Value = null);
        }

        /// <summary>
        /// This stub ignores its arguments and appends a row on every call. Real ADO saves the
        /// current record, so a second Update adds no row.
        /// </summary>
        public void Update(object fields, object values)
        {
            _rows.Add(Fields.ToDictionary(field => field.Name, field => field.Value));
        }

        /// <summary>
        /// This stub always writes XML with every column typed as string and takes only a file
        /// name. Real ADO honours persistFormat and also accepts a Stream.
        /// </summary>
        public void Save(object destination, PersistFormatEnum persistFormat)
        {
            XNamespace s = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882", dt = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882";
            XNamespace rs = "urn:schemas-microsoft-com:rowset", z = "#RowsetSchema";
            var xml = new XElement("xml",
                new XAttribute(XNamespace.Xmlns + "s", s), new XAttribute(XNamespace.Xmlns + "dt", dt),
                new XAttribute(XNamespace.Xmlns + "rs", rs), new XAttribute(XNamespace.Xmlns + "z", z),
                new XElement(s + "Schema", new XAttribute("id", "RowsetSchema"),
                    new XElement(s + "ElementType", new XAttribute("name", "row"), new XAttribute("content", "eltOnly"),
                        Fields.Select((field, i) => new XElement(s + "AttributeType",
                            new XAttribute("name", field.Name), new XAttribute(rs + "number", i + 1), new XAttribute(rs + "write", "true"),
                            new XElement(s + "datatype", new XAttribute(dt + "type", "string"), new XAttribute(dt + "maxLength", field.DefinedSize)))),
                        new XElement(s + "extends", new XAttribute("type", "rs:rowbase")))),
                new XElement(rs + "data", _rows.Select(row => new XElement(z + "row",
                    row.Where(pair => pair.Value != null).Select(pair => new XAttribute(pair.Key, pair.Value))))));
            using (var writer = XmlWriter.Create((string)destination, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
            {
                xml.Save(writer);
            }
        }

        public void Close()
        {
            _rows.Clear();
        }
    }

    public class RecordsetClass : Recordset
    {
    }

    public class Fields : List<Field>
    {
        public Field this[string name] =>
            Find(field => field.Name == name) ?? throw new IndexOutOfRangeException("Item cannot be found in the collection: " + name);

        public void Append(string name, DataTypeEnum type, int definedSize, FieldAttributeEnum attrib, object fieldValue)
        {
            Add(new Field { Name = name, DefinedSize = definedSize });
        }
    }

    public class Field
    {
        internal string Name { get; set; }
        internal int DefinedSize { get; set; }
        public object Value { get; set; }
    }
}
