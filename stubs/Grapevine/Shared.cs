// Stand-in for the Grapevine 4 REST server library (Grapevine.Shared): the HTTP method and status
// code names that the routes of src/ComServer/ComAPI.cs use.
namespace Grapevine.Shared
{
    public enum HttpMethod
    {
        ALL,
        GET,
        POST,
        PUT,
        DELETE,
        HEAD,
        PATCH,
        OPTIONS
    }

    /// <summary>Values are the numeric HTTP status codes.</summary>
    public enum HttpStatusCode
    {
        Ok = 200,
        BadRequest = 400,
        NotFound = 404,
        InternalServerError = 500
    }
}

namespace Grapevine.Server.Attributes
{
    using System;
    using Grapevine.Shared;

    /// <summary>Marks a class whose [RestRoute] methods the server routes to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RestResource : Attribute
    {
    }

    /// <summary>Routes requests with the given method and path to the marked method.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class RestRoute : Attribute
    {
        public HttpMethod HttpMethod { get; set; } = HttpMethod.ALL;

        public string PathInfo { get; set; } = string.Empty;
    }
}
