/*
 * Runs Manager's three list calls against a DirectoryServer on a loopback port that serves
 * directory.json from the output folder, and checks which bearer token reached the server. xUnit
 * builds a new instance for each test, so each test starts its own server, and Dispose closes it
 * and unsets DIRECTORY_API_URI. The tests cover signing in through a token stored in EFDataStore,
 * a DirectoryService handed in with its own token, paging past one page of records, and
 * EFDataStore's store, get, delete and clear.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Google.Apis.Admin.Directory.directory_v1;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace XMLImporter.Tests
{
    // SessionGsuite.Credentials and DIRECTORY_API_URI are shared: the assembly runs its tests one at a time.
    public class ManagerTests : IDisposable
    {
        /// <summary>
        /// This port differs from the example's 18930 and the paging test's 18932, because this
        /// server is still listening while that test starts a second one.
        /// </summary>
        private const string Address = "http://127.0.0.1:18931/";
        private const string User = "admin@example.com";
        private readonly DirectoryServer _server = new DirectoryServer(Address, Path.Combine(AppContext.BaseDirectory, "directory.json"));

        /// <summary>
        /// Clearing the shared credential makes each Manager sign in again instead of reusing one
        /// left by an earlier test.
        /// </summary>
        public ManagerTests() => SessionGsuite.Credentials = null;

        public void Dispose()
        {
            _server.Dispose();
            Environment.SetEnvironmentVariable("DIRECTORY_API_URI", null);
        }

        [Fact]
        public async Task WithAStoredToken_EachListSignsInThroughTheStore()
        {
            // Without this, the DirectoryService that Manager builds would address the public
            // Google endpoint instead of the local server.
            Environment.SetEnvironmentVariable("DIRECTORY_API_URI", Address);
            // The token is stored under the user's name. LastToken seeing it shows that Manager
            // loads the credential from the store by that key.
            await new EFDataStore().StoreAsync(User, new Google.Apis.Auth.OAuth2.Responses.TokenResponse { AccessToken = "stored-token", ExpiresInSeconds = 3600, IssuedUtc = DateTime.UtcNow });

            var chromebooks = await new Manager(User, "api-key").GetChromeOsDevices();
            var mobiles = await new Manager(User, "api-key").GetMobileDevices();
            var users = new Manager(User, "api-key").GetUsers();

            Assert.Equal(new[] { "SN-A1", "SN-B2", "SN-C3" }, chromebooks.Select(device => device.SerialNumber));
            Assert.Equal("HQ", chromebooks[0].AnnotatedLocation);
            Assert.Equal(new[] { "m-201", "m-202" }, mobiles.Select(device => device.DeviceId));
            Assert.Equal(new[] { "alice@example.com", "bob@example.com", "carol@example.com" }, users.Select(user => user.PrimaryEmail));
            Assert.Equal("stored-token", _server.LastToken);
        }

        [Fact]
        public async Task GetMobileDevices_UsesTheServiceHandedIn()
        {
            // DIRECTORY_API_URI is not set in this test, so only the service's own BaseUri and
            // token can reach the server.
            var service = new DirectoryService(new BaseClientService.Initializer { BaseUri = Address, HttpClientInitializer = GoogleCredential.FromAccessToken("handed-in-token") });

            var mobiles = await new Manager(User, "api-key").GetMobileDevices(service);

            Assert.Equal(new[] { "m-201", "m-202" }, mobiles.Select(device => device.DeviceId));
            Assert.Equal("handed-in-token", _server.LastToken);
        }

        [Fact]
        public async Task EachList_FollowsEveryPage()
        {
            // 101 of each: more than one page of users (10), mobile devices (50) and Chrome OS devices (the server's 100).
            JArray Records(string name, string prefix) => new JArray(Enumerable.Range(1, 101).Select(i => new JObject { [name] = $"{prefix}{i:000}" }));
            var file = Path.GetTempFileName();
            // The ids are zero-padded by {i:000}, so sorting by orderBy in ordinal order matches
            // numeric order, and u101 sorts last.
            File.WriteAllText(file, new JObject { ["mobiledevices"] = Records("deviceId", "m-"), ["chromeosdevices"] = Records("serialNumber", "SN-"), ["users"] = Records("primaryEmail", "u") }.ToString());
            const string address = "http://127.0.0.1:18932/";
            using var server = new DirectoryServer(address, file);
            var manager = new Manager(User, "api-key");

            var mobiles = await manager.GetMobileDevices(new DirectoryService(new BaseClientService.Initializer { BaseUri = address, HttpClientInitializer = GoogleCredential.FromAccessToken("token") }));
            var chromebooks = await manager.GetChromeOsDevices();
            var users = manager.GetUsers();

            // 101 distinct ids mean no page was skipped or fetched twice. With users at 10 per
            // page, the server returns tokens 10 through 100, and at offset 100 the check 100 + 10
            // < 101 fails, so that last page of one record ends the list.
            Assert.Equal(101, mobiles.Select(device => device.DeviceId).Distinct().Count());
            Assert.Equal(101, chromebooks.Select(device => device.SerialNumber).Distinct().Count());
            Assert.Equal("u101", users.Last().PrimaryEmail);
            Assert.Equal(101, users.Count);
            File.Delete(file);
        }

        [Fact]
        public async Task EFDataStore_StoresGetsDeletesAndClears()
        {
            var store = new EFDataStore();

            await store.StoreAsync("key", "value");
            Assert.Equal("value", await store.GetAsync<string>("key"));

            await store.DeleteAsync<string>("key");
            // GetAsync returns null for a key that is no longer stored.
            Assert.Null(await store.GetAsync<string>("key"));

            await store.StoreAsync("key", "value");
            await store.ClearAsync();
            Assert.Null(await store.GetAsync<string>("key"));

            // An empty key is refused with ArgumentException instead of being treated as a missing
            // entry.
            await Assert.ThrowsAsync<ArgumentException>(() => store.DeleteAsync<string>(""));
        }
    }
}
