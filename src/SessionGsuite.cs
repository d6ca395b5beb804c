/*
 * Holds the process-wide credential list that EFDataStore reads and writes, along with the
 * key/value entry type it stores and a token data class.
 */
using Google.Apis.Admin.Directory.directory_v1;
using System;
using System.Collections.Generic;

namespace XMLImporter
{
    public static class SessionGsuite
    {

        /// <summary>
        /// Null until the first EFDataStore is constructed.
        /// </summary>
        public static List<Item> Credentials { get; set; }
    }

    /// <summary>
    /// Key is the type-qualified key from EFDataStore.GenerateStoredKey, and Value is the
    /// JSON-serialized object.
    /// </summary>
    public class Item
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class TokenResponse
    {
        public string AccessToken { get; set; }
        public int ExpiresInSeconds { get; set; }
        public int IdToken { get; set; }
        public DateTime Issued { get; set; }
        public DateTime IssuedUtc { get; set; }
        public string RefreshToken { get; set; }
        public DirectoryService.Scope Scope { get; set; }
        public string TokenType { get; set; }
    }
}
