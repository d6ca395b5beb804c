/*
 * Flattens a list of objects into an ADO recordset built in memory and saves it as an ADO XML
 * file. ConvertToVNXML asks SetFieldsTable for the columns, which come from the first item's
 * public properties, and then writes one row per item with each value converted to a string. The
 * special-condition value given to the constructor decides which properties become columns. It
 * also decides whether CheckSpecialCondition fills the extra tSID key column and resolves
 * Chromebook locations against the project's Location choice list. Conversion errors are logged
 * rather than thrown.
 */
using ADODB;
using MqCenCore;
using MqUtilsNET;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using VNDBUtils;
using VNDBUtils.DataObjects;
namespace XMLImporter
{
    public class Converter
    {
        /// <summary>
        /// Read only by the Chromebook location lookup and left null by the single-argument
        /// constructor, so ForChromebooks needs the two-argument constructor.
        /// </summary>
        private VNProject _VNProject;
        /// <summary>
        /// Chooses the column set in SetFieldsTable and the per-property handler in
        /// CheckSpecialCondition; None skips both special paths.
        /// </summary>
        private XMLConverterSpecialCondition _xMLConverterSpecialCondition;
        public Converter(XMLConverterSpecialCondition xMLConverterSpecialCondition)
        {
            this._xMLConverterSpecialCondition = xMLConverterSpecialCondition;
        }
        public Converter(VNProject project, XMLConverterSpecialCondition xMLConverterSpecialCondition)
        {
            this._VNProject = project;
            this._xMLConverterSpecialCondition = xMLConverterSpecialCondition;
        }
        public void ReadXML()
        {
            Recordset recordset = new RecordsetClass();
            recordset.CursorLocation = CursorLocationEnum.adUseClient;
            recordset.Source = "C:\\Program Files (x86)\\ExampleVendor\\ConnectServer\\Import\\ExternalData\\UserAzureAD.xml";
            recordset.CursorType = CursorTypeEnum.adOpenDynamic;
            recordset.LockType = LockTypeEnum.adLockOptimistic;
        }
        /// <summary>
        /// Every exception is caught and logged, including the one an empty list raises at
        /// sourceObject[0], so the caller gets no signal and no file is written when conversion
        /// fails.
        /// </summary>
        public void ConvertToVNXML<T>(string outputFileName, IList<T> sourceObject)
        {
            try
            {
                Recordset recordset = new RecordsetClass();
                recordset.ActiveConnection = null;
                recordset.CursorLocation = CursorLocationEnum.adUseClient;
                recordset.CursorType = CursorTypeEnum.adOpenDynamic;
                recordset.LockType = LockTypeEnum.adLockOptimistic;
                // Columns come only from the runtime type of the first item, and the same
                // PropertyInfo objects are used to read every later item.
                Type type = sourceObject[0].GetType();
                PropertyInfo[] props = type.GetProperties();
                // Fields are appended before the recordset is opened, and the returned array may
                // be narrowed so the loop below visits only properties that became columns.
                props = this.SetFieldsTable(recordset, props);
                recordset.Open(outputFileName, Type.Missing, CursorTypeEnum.adOpenUnspecified, LockTypeEnum.adLockUnspecified, -1);
                foreach (T current in sourceObject)
                {
                    recordset.AddNew(Type.Missing, Type.Missing);
                    foreach (PropertyInfo property in props)
                    {
                        object value = property.GetValue(current);
                        if (value != null)
                        {
                            Type type2 = value.GetType();
                            // The value is first written as sanitized text, and the list and
                            // DateTime branches below may overwrite it, so their order decides the
                            // final value.
                            if (this.FieldExists(recordset, property.Name))
                            {
                                recordset.Fields[property.Name].Value = this.RemoveSpecialCharacters(value.ToString());
                            }
                            // List<T>.ToString gives only the type name, so when the first element
                            // is a string that element replaces it. For example, a BusinessPhones
                            // list of "555-0100" and "555-0199" ends as 555-0100, written without
                            // sanitizing.
                            if (this.IsList(value) && ((IList)value).Count > 0)
                            {
                                string text = string.Empty;
                                object obj = ((IList)value).Cast<object>().FirstOrDefault();
                                if (TryCast(obj, out text))
                                {
                                    if (this.FieldExists(recordset, property.Name))
                                    {
                                        recordset.Fields[property.Name].Value = obj.ToString();
                                    }
                                }
                            }
                            // Overwrites the sanitized text with the culture-dependent short date,
                            // because sanitizing would strip separators such as '/'.
                            if (type2 == typeof(DateTime))
                            {
                                if (this.FieldExists(recordset, property.Name))
                                {
                                    recordset.Fields[property.Name].Value = ((DateTime)value).ToShortDateString();
                                }
                            }
                            // Runs last so that the tSID and AnnotatedLocation values set by the
                            // handlers replace the generic text.
                            if (this._xMLConverterSpecialCondition != XMLConverterSpecialCondition.None)
                            {
                                this.CheckSpecialCondition(recordset, property, value);
                            }
                        }
                        else if (this.FieldExists(recordset, property.Name))
                        {
                            // A null property gets an empty string rather than leaving the new
                            // row's field unset.
                            recordset.Fields[property.Name].Value = string.Empty;
                        }
                    }
                    recordset.Update(Type.Missing, Type.Missing);
                }
                // Save writes both the column schema and all rows in ADO's XML persistence format.
                recordset.Save(outputFileName, PersistFormatEnum.adPersistXML);
                recordset.Close();
                MqEventLog.LogWarning("outputFileName:" + outputFileName);
            }
            catch (Exception ex)
            {
                MqEventLog.LogError(ex);
            }
        }
        /// <summary>
        /// The ADO Fields indexer throws for an unknown name instead of returning null, so the
        /// exception becomes false.
        /// </summary>
        private bool FieldExists(Recordset recordset, string fieldName)
        {
            bool result = false;
            try
            {
                if (recordset.Fields[fieldName] != null)
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Every column is a 255-character adVarChar, and tSID is always appended first. In
        /// ForMicrosoftGraphUsers mode only the ten listed user properties become columns, and the
        /// returned array holds just those in the type's property order. In the other modes every
        /// property is appended and the array is returned unchanged.
        /// </summary>
        private PropertyInfo[] SetFieldsTable(Recordset recordset, PropertyInfo[] props)
        {
            List<PropertyInfo> list = new List<PropertyInfo>();
            recordset.Fields.Append("tSID", DataTypeEnum.adVarChar, 255, FieldAttributeEnum.adFldUnspecified, Type.Missing);
            if (this._xMLConverterSpecialCondition == XMLConverterSpecialCondition.ForMicrosoftGraphUsers)
            {
                foreach (PropertyInfo propertyInfo in props)
                {
                    if (propertyInfo.Name == "BusinessPhones" || propertyInfo.Name == "DisplayName" || propertyInfo.Name == "GivenName" || propertyInfo.Name == "Mail" || propertyInfo.Name == "Surname" || propertyInfo.Name == "UserPrincipalName" || propertyInfo.Name == "Id" || propertyInfo.Name == "JobTitle" || propertyInfo.Name == "MobilePhone" || propertyInfo.Name == "OfficeLocation")
                    {
                        recordset.Fields.Append(propertyInfo.Name, DataTypeEnum.adVarChar, 255, FieldAttributeEnum.adFldUnspecified, Type.Missing);
                        list.Add(propertyInfo);
                    }
                }
                props = list.ToArray();
            }
            else
            {
                foreach (PropertyInfo propertyInfo in props)
                {
                    recordset.Fields.Append(propertyInfo.Name, DataTypeEnum.adVarChar, 255, FieldAttributeEnum.adFldUnspecified, Type.Missing);
                }
            }
            return props;
        }
        private bool IsList(object value)
        {
            return value is IList || this.IsGenericList(value);
        }
        private bool IsGenericList(object value)
        {
            Type type = value.GetType();
            return type.IsGenericType && typeof(List<>) == type.GetGenericTypeDefinition();
        }
        /// <summary>
        /// Dispatches on the mode chosen at construction; None and any other value do nothing.
        /// </summary>
        private void CheckSpecialCondition(Recordset recordset, PropertyInfo property, object value)
        {
            switch (this._xMLConverterSpecialCondition)
            {
                case XMLConverterSpecialCondition.ForChromebooks:
                    this.ChromebooksConditions(recordset, property, value);
                    break;
                case XMLConverterSpecialCondition.ForMicrosoftGraphUsers:
                    this.MicrosoftGraphUsersConditions(recordset, property, value);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Copies the sanitized user Id into tSID and leaves the other properties as already
        /// written.
        /// </summary>
        private void MicrosoftGraphUsersConditions(Recordset recordset, PropertyInfo property, object value)
        {
            string name = property.Name;
            if (name == "Id")
            {
                recordset.Fields["tSID"].Value = this.RemoveSpecialCharacters(value.ToString());
            }
        }
        /// <summary>
        /// DeviceId becomes the sanitized tSID. AnnotatedLocation is matched against the Short_Name
        /// of the project's Location choices: a match stores that choice's ID, no match stores 0,
        /// and text that is empty after sanitizing keeps the empty string already written. Any
        /// other property returns untouched.
        /// </summary>
        private void ChromebooksConditions(Recordset recordset, PropertyInfo property, object value)
        {
            string name = property.Name;
            if (!(name == "DeviceId"))
            {
                if (!(name == "AnnotatedLocation"))
                {
                    return;
                }
            }
            else
            {
                recordset.Fields["tSID"].Value = this.RemoveSpecialCharacters(value.ToString());
                return;
            }
            string text = this.RemoveSpecialCharacters(value.ToString());
            MqEventLog.LogWarning("Find Match for AnnotatedLocation: " + text, MqEventLog.EventLogLevel.Trace);
            if (!string.IsNullOrEmpty(text))
            {
                ChoiceValue choiceValue = (ChoiceValue)this._VNProject.Fields.GetFieldByName("Location").GetChoiceList().MatchValue("Short_Name", text).FirstOrDefault();
                if (choiceValue != null)
                {
                    recordset.Fields["AnnotatedLocation"].Value = choiceValue.ID;
                    return;
                }
                recordset.Fields["AnnotatedLocation"].Value = 0;
            }
        }
        private string RemoveSpecialCharacters(string str)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_' || c == ' ' || c == '@' || c == '-')
                {
                    stringBuilder.Append(c);
                }
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Used with T = string to test whether a list's first element is a string; when the test
        /// fails, result is default(T).
        /// </summary>
        private static bool TryCast<T>(object obj, out T result)
        {
            if (obj is T)
            {
                result = (T)obj;
                return true;
            }
            result = default(T);
            return false;
        }
    }
}
