/*
 * Reads mobile devices, ChromeOS devices and users for one account from the Google Admin SDK
 * Directory API. The first call that needs the API runs AuthGoogleDirectory, which authorizes
 * through the OAuth web broker with tokens kept by EFDataStore. The resulting DirectoryService is
 * cached in _service for later calls, and the overloads that take a service replace that cache
 * instead. Each list method uses PageStreamer to follow NextPageToken to the last page, so
 * MaxResults sets the page size, not the total. Errors are rethrown to the caller.
 */
using Google.Apis.Admin.Directory.directory_v1;
using Google.Apis.Admin.Directory.directory_v1.Data;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using MqUtilsNET;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace XMLImporter
{
    public class Manager
    {
        const string ApplicationName = "Vizor ChromeBooks";
        /// <summary>
        /// Scopes requested when authorizing; the stored token is looked up by user, not by this
        /// scope set.
        /// </summary>
        string[] Scopes = { "https://www.googleapis.com/auth/admin.directory.user.readonly",
            "https://www.googleapis.com/auth/admin.directory.device.mobile",
            "https://www.googleapis.com/auth/admin.directory.device.mobile.action",
            "https://www.googleapis.com/auth/admin.directory.device.mobile.readonly",
            "https://www.googleapis.com/auth/admin.directory.device.chromeos.readonly",
            "https://www.googleapis.com/auth/admin.directory.device.chromeos" };

        DirectoryService _service;
        /// <summary>
        /// Passed as the customer ID to every list request and as the user name under which the
        /// authorization broker stores and looks up the token.
        /// </summary>
        string _user;
        /// <summary>
        /// API key set on each request and on the service.
        /// </summary>
        string _key;

        public Manager(string user, string key)
        {
            this._user = user;
            this._key = key;
        }

        public async Task<IList<MobileDevice>> GetMobileDevices()
        {
            IList<MobileDevice> mobileDevices = null;
            try
            {
                mobileDevices = await Task.Run(() =>
                {

                    // Authorizes only when no service is cached yet.
                    _service = _service ?? AuthGoogleDirectory();
                    if (_service != null)
                    {
                        var request = _service.Mobiledevices.List(_user);
                        request.MaxResults = 50;
                        request.OrderBy = MobiledevicesResource.ListRequest.OrderByEnum.DeviceId;
                        request.Projection = MobiledevicesResource.ListRequest.ProjectionEnum.Full;
                        // nextPageToken has to stay in the field mask, or the response lacks it
                        // and PageStreamer stops after the first page.
                        request.Fields = "etag,kind,mobiledevices,nextPageToken";
                        request.Key = _key;

                        // The lambdas tell PageStreamer how to put the token on the request, how
                        // to read the next token from a page and how to take that page's items.
                        mobileDevices = new PageStreamer<MobileDevice, MobiledevicesResource.ListRequest, MobileDevices, string>((listRequest, token) => listRequest.PageToken = token, page => page.NextPageToken, page => page.Mobiledevices).Fetch(request).ToList();

                    }


                    return mobileDevices;
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return mobileDevices;
        }

        /// <summary>
        /// Replaces the cached service, so later calls without a service also use this one.
        /// </summary>
        public async Task<IList<MobileDevice>> GetMobileDevices(DirectoryService service)
        {
            _service = service;

            return await GetMobileDevices();
        }

        public async Task<IList<ChromeOsDevice>> GetChromeOsDevices()
        {
            IList<ChromeOsDevice> chromeOsDevices = null;
            try
            {
                chromeOsDevices = await Task.Run(() =>
                {

                    _service = _service ?? AuthGoogleDirectory();
                    if (_service != null)
                    {
                        var request = _service.Chromeosdevices.List(_user);

                        request.OrderBy = ChromeosdevicesResource.ListRequest.OrderByEnum.SerialNumber;
                        request.Projection = ChromeosdevicesResource.ListRequest.ProjectionEnum.Full;
                        request.Key = _key;

                        // No MaxResults is set here, so the API's default page size applies.
                        chromeOsDevices = new PageStreamer<ChromeOsDevice, ChromeosdevicesResource.ListRequest, ChromeOsDevices, string>((listRequest, token) => listRequest.PageToken = token, page => page.NextPageToken, page => page.Chromeosdevices).Fetch(request).ToList();

                    }


                    return chromeOsDevices;
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return chromeOsDevices;
        }

        public async Task<IList<ChromeOsDevice>> GetChromeOsDevices(DirectoryService service)
        {
            _service = service;

            return await GetChromeOsDevices();
        }

        /// <summary>
        /// Runs synchronously on the calling thread, including any first-time authorization, and
        /// requests pages of 10 users ordered by email.
        /// </summary>
        public IList<User> GetUsers()
        {
            IList<User> users = null;
            try
            {
                _service = _service ?? AuthGoogleDirectory();
                if (_service != null)
                {
                    var request = _service.Users.List();
                    request.Customer = _user;
                    request.MaxResults = 10;
                    request.OrderBy = UsersResource.ListRequest.OrderByEnum.Email;
                    request.Projection = UsersResource.ListRequest.ProjectionEnum.Full;
                    request.Key = _key;
                    users = new PageStreamer<User, UsersResource.ListRequest, Users, string>((listRequest, token) => listRequest.PageToken = token, page => page.NextPageToken, page => page.UsersValue).Fetch(request).ToList();

                }


            }
            catch (Exception ex)
            {
                throw ex;
            }
            return users;
        }

        /// <summary>
        /// Sets _service as well as returning it; any failure is logged and rethrown.
        /// </summary>
        private DirectoryService AuthGoogleDirectory()
        {
            try
            {
                var secrets = new ClientSecrets()
                {
                    ClientId = "YOUR_CLIENT_ID.apps.googleusercontent.com",
                    ClientSecret = "YOUR_CLIENT_SECRET"
                };
                MqEventLog.LogError("Before Get credentials" + this._user);
                // Blocks on the broker's task, and .Result wraps failures in an
                // AggregateException, which is why the inner exception's message is logged as
                // well.
                var credential = GoogleWebAuthorizationBroker.AuthorizeAsync(
                secrets,
                Scopes, this._user,
                CancellationToken.None
                , new EFDataStore()
                ).Result;
                MqEventLog.LogError("After Get credentials");
                //Create Directory API service.
                _service = new DirectoryService(new BaseClientService.Initializer()
                {
                    HttpClientInitializer = credential,
                    ApplicationName = ApplicationName,
                    ApiKey = _key
                    
                });
            }
            catch (Exception ex)
            {
                MqEventLog.LogError("AuthGoogleDirectory" +ex.Message);
                MqEventLog.LogError("AuthGoogleDirectory" + (ex.InnerException != null ? ex.InnerException.Message : string.Empty));

                throw ex;
            }
            return _service;
        }

       
    }

   
}
