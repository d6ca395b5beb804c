/*
 * Implements the Google client library's IDataStore over the static in-memory list
 * SessionGsuite.Credentials, so stored OAuth data is shared by every instance and lasts only as
 * long as the process. Values are kept as JSON strings under keys that GenerateStoredKey prefixes
 * with the stored type's full name. Because of that prefix, the same key used for two types gives
 * two separate entries.
 */
using Google.Apis.Util.Store;
using MqUtilsNET;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace XMLImporter
{
    public class EFDataStore : IDataStore
    {
        public EFDataStore()
        {
            MqEventLog.LogError("EFDataStore: ");
            // Creates the shared list only on first construction; later instances reuse the
            // existing entries.
            if (SessionGsuite.Credentials == null)
            {
                SessionGsuite.Credentials = new List<Item>();
            }
        }

        public async Task ClearAsync()
        {
            MqEventLog.LogError("ClearAsync: ");
            await Task.Run(() =>
            {
                // Replaces the list rather than clearing it, which drops all entries for every
                // instance.
                SessionGsuite.Credentials = new List<Item>();
            });
        }

        public async Task DeleteAsync<T>(string key)
        {
            MqEventLog.LogError("DeleteAsync: " + key);

            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("Key MUST have a value");

            await Task.Run(() =>
            {
                var itemOld = SessionGsuite.Credentials.Where(y => y.Key == GenerateStoredKey(key, typeof(T))).FirstOrDefault();
                // When nothing matches, itemOld is null and Remove does nothing.
                SessionGsuite.Credentials.Remove(itemOld);
            });
        }

        /// <summary>
        /// Runs synchronously and wraps the result in a completed task. A missing key yields
        /// default(T), and argument or JSON errors are logged and rethrown directly from the call.
        /// </summary>
        public Task<T> GetAsync<T>(string key)
        {
            T ret;
            try
            {


            MqEventLog.LogError("GetAsync: " + key);

            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("Key MUST have a value");
            var generatedKey = GenerateStoredKey(key, typeof(T));
            MqEventLog.LogError("GetAsync + generatedKey: " + generatedKey);
            var match = SessionGsuite.Credentials.Where(x => x.Key == generatedKey).FirstOrDefault();
            if (match != null)
            {
                MqEventLog.LogError("GetAsync + generatedKey: " + match.Key);
                ret = JsonConvert.DeserializeObject<T>(match.Value);
            }
            else
            {
                ret = default(T);
            }
            }
            catch (Exception ex)
            {
                MqEventLog.LogError("Error GetAsync: " + ex.Message);
                throw;
            }
           
            return Task.FromResult(ret);
        }

        public async Task StoreAsync<T>(string key, T value)
        {
            await Task.Run(() =>
            {
                try
                {
                    MqEventLog.LogError("GetAsync: " + key);

                    var generatedKey = GenerateStoredKey(key, typeof(T));
                    var objSerialized = JsonConvert.SerializeObject(value);
                    
                        MqEventLog.LogError("GetAsync: " + generatedKey);
                   

                    // SingleOrDefault throws if two entries share the key; otherwise an existing
                    // entry is updated in place or a new one is appended.
                    var itemOld = SessionGsuite.Credentials.SingleOrDefault(x => x.Key == generatedKey);

                    if (itemOld == null)
                    {
                        SessionGsuite.Credentials.Add(new Item { Key = generatedKey, Value = objSerialized });
                    }
                    else
                    {
                        itemOld.Value = objSerialized;
                    }
                }
                catch (Exception ex)
                {
                    MqEventLog.LogError("StoreAsync:" + ex.Message);
                    MqEventLog.LogError("StoreAsync:" + (ex.InnerException != null ? ex.InnerException.Message : string.Empty));

                    throw ex;
                }
             
            });
        }

        /// <summary>
        /// For example, T = System.String and key abc give System.String-abc.
        /// </summary>
        private string GenerateStoredKey(string key, Type t)
        {
            return string.Format("{0}-{1}", t.FullName, key);
        }
    }
}
