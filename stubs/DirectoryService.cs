// Stand-in for Google's Admin SDK Directory API client (Google.Apis.Admin.Directory.directory_v1), which no
// registry serves: the three list requests that Manager sends, built on the served Google.Apis core.
// Its base address is the Initializer's BaseUri, else DIRECTORY_API_URI, else https://admin.googleapis.com/.
using System;
using System.Collections.Generic;
using Google.Apis.Admin.Directory.directory_v1.Data;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.Admin.Directory.directory_v1
{
    public class DirectoryService : BaseClientService
    {
        public DirectoryService(Initializer initializer) : base(initializer)
        {
            Mobiledevices = new MobiledevicesResource(this);
            Chromeosdevices = new ChromeosdevicesResource(this);
            Users = new UsersResource(this);
        }

        public MobiledevicesResource Mobiledevices { get; }
        public ChromeosdevicesResource Chromeosdevices { get; }
        public UsersResource Users { get; }

        public override string Name => "admin";
        /// <summary>
        /// The real client reads no environment variable. Its BaseUri is the override or the public
        /// address.
        /// </summary>
        public override string BaseUri =>
            BaseUriOverride ?? Environment.GetEnvironmentVariable("DIRECTORY_API_URI") ?? "https://admin.googleapis.com/";
        public override string BasePath => "";
        public override string BatchUri => BaseUri + "batch";
        public override string BatchPath => "batch";
        public override IList<string> Features => new string[0];

        /// <summary>
        /// This is empty in the stub, while the real Scope class holds the Admin SDK scope URLs as
        /// constants.
        /// </summary>
        public class Scope
        {
        }
    }

    // A GET whose properties with a RequestParameter attribute go into its path or query.
    public abstract class DirectoryListRequest<TResponse, TOrderBy, TProjection> : ClientServiceRequest<TResponse>
        where TOrderBy : struct where TProjection : struct
    {
        private readonly string _restPath;

        protected DirectoryListRequest(IClientService service, string restPath) : base(service)
        {
            _restPath = restPath;
            InitParameters();
        }

        public override string MethodName => "list";
        public override string RestPath => _restPath;
        public override string HttpMethod => "GET";

        // Registers each property with a RequestParameter attribute, so that Execute() sends it.
        protected override void InitParameters()
        {
            base.InitParameters();
            foreach (var property in GetType().GetProperties())
            {
                var parameter = property.GetCustomAttribute<RequestParameterAttribute>();
                if (parameter != null)
                {
                    var inPath = parameter.Type == RequestParameterType.Path;
                    RequestParameters[parameter.Name] = new Parameter { Name = parameter.Name, ParameterType = inPath ? "path" : "query", IsRequired = inPath };
                }
            }
        }

        [RequestParameter("key", RequestParameterType.Query)]
        public string Key { get; set; }

        [RequestParameter("pageToken", RequestParameterType.Query)]
        public string PageToken { get; set; }

        [RequestParameter("fields", RequestParameterType.Query)]
        public string Fields { get; set; }

        [RequestParameter("maxResults", RequestParameterType.Query)]
        public int? MaxResults { get; set; }

        [RequestParameter("orderBy", RequestParameterType.Query)]
        public TOrderBy? OrderBy { get; set; }

        [RequestParameter("projection", RequestParameterType.Query)]
        public TProjection? Projection { get; set; }
    }

    public class MobiledevicesResource
    {
        private readonly IClientService _service;

        public MobiledevicesResource(IClientService service) => _service = service;

        /// <summary>
        /// Each stub resource offers only List, while the real resources also have Get and other
        /// calls.
        /// </summary>
        public ListRequest List(string customerId) => new ListRequest(_service, customerId);

        public class ListRequest : DirectoryListRequest<MobileDevices, ListRequest.OrderByEnum, ListRequest.ProjectionEnum>
        {
            public ListRequest(IClientService service, string customerId)
                : base(service, "admin/directory/v1/customer/{customerId}/devices/mobile") => CustomerId = customerId;

            [RequestParameter("customerId", RequestParameterType.Path)]
            public string CustomerId { get; }

            /// <summary>
            /// The real enums also order by email, last sync, model, name, OS, status and type, and
            /// add a Basic projection.
            /// </summary>
            public enum OrderByEnum { [StringValue("deviceId")] DeviceId }
            public enum ProjectionEnum { [StringValue("FULL")] Full }
        }
    }

    public class ChromeosdevicesResource
    {
        private readonly IClientService _service;

        public ChromeosdevicesResource(IClientService service) => _service = service;

        public ListRequest List(string customerId) => new ListRequest(_service, customerId);

        public class ListRequest : DirectoryListRequest<ChromeOsDevices, ListRequest.OrderByEnum, ListRequest.ProjectionEnum>
        {
            public ListRequest(IClientService service, string customerId)
                : base(service, "admin/directory/v1/customer/{customerId}/devices/chromeos") => CustomerId = customerId;

            [RequestParameter("customerId", RequestParameterType.Path)]
            public string CustomerId { get; }

            /// <summary>
            /// The real OrderByEnum also has AnnotatedLocation, AnnotatedUser, LastSync, Notes and
            /// Status, and ProjectionEnum adds Basic.
            /// </summary>
            public enum OrderByEnum { [StringValue("serialNumber")] SerialNumber }
            public enum ProjectionEnum { [StringValue("FULL")] Full }
        }
    }

    public class UsersResource
    {
        private readonly IClientService _service;

        public UsersResource(IClientService service) => _service = service;

        public ListRequest List() => new ListRequest(_service);

        public class ListRequest : DirectoryListRequest<Users, ListRequest.OrderByEnum, ListRequest.ProjectionEnum>
        {
            public ListRequest(IClientService service) : base(service, "admin/directory/v1/users")
            {
            }

            /// <summary>
            /// The real request also takes domain, query and sort-order parameters, which this one
            /// lacks.
            /// </summary>
            [RequestParameter("customer", RequestParameterType.Query)]
            public string Customer { get; set; }

            /// <summary>
            /// The real enums also order by given and family name, and add Basic and Custom
            /// projections.
            /// </summary>
            public enum OrderByEnum { [StringValue("email")] Email }
            public enum ProjectionEnum { [StringValue("full")] Full }
        }
    }
}

namespace Google.Apis.Admin.Directory.directory_v1.Data
{
    /// <summary>
    /// These data classes keep only a few of the real ones' properties. The real ones also carry
    /// Kind, Etag and many more.
    /// </summary>
    public class MobileDevices
    {
        public IList<MobileDevice> Mobiledevices { get; set; }
        public string NextPageToken { get; set; }
    }

    public class ChromeOsDevices
    {
        public IList<ChromeOsDevice> Chromeosdevices { get; set; }
        public string NextPageToken { get; set; }
    }

    public class Users
    {
        [JsonProperty("users")]
        public IList<User> UsersValue { get; set; }
        public string NextPageToken { get; set; }
    }

    public class MobileDevice
    {
        public string DeviceId { get; set; }
        public IList<string> Email { get; set; }
        public string Model { get; set; }
        public string Status { get; set; }
    }

    public class ChromeOsDevice
    {
        public string DeviceId { get; set; }
        public string SerialNumber { get; set; }
        public string AnnotatedLocation { get; set; }
        public string AnnotatedUser { get; set; }
        public string Model { get; set; }
        public DateTime? LastSync { get; set; }
    }

    public class User
    {
        public string Id { get; set; }
        public string PrimaryEmail { get; set; }
    }
}
