/*
 * Converts HttpMethodType values in two ways: to an upper-case verb string and to a
 * System.Net.Http HttpMethod.
 */
using System;
using System.Net.Http;

namespace Weltador.Cloud.Client.Types
{
    public static class HttpMethodTypeExtension
    {
        public const string Get = "GET";
        public const string Patch = "PATCH";
        public const string Post = "POST";
        public const string Put = "PUT";
        public const string Delete = "DELETE";
        /// <summary>
        /// Returned only by GetString; GetMethod has no case for NotSet and throws.
        /// </summary>
        public const string NotSet = "NOT_SET";


        public static string GetString(this HttpMethodType methodType)
        {
            switch (methodType)
            {
                case HttpMethodType.Get:
                    return Get;
                case HttpMethodType.Post:
                    return Post;
                case HttpMethodType.Put:
                    return Put;
                case HttpMethodType.Delete:
                    return Delete;
                case HttpMethodType.Patch:
                    return Patch;
                case HttpMethodType.NotSet:
                    return NotSet;

                default:
                    // Reached for values outside the named members, such as an int cast to the
                    // enum.
                    throw new ArgumentException(string.Format("Unknown Http method {0} ", methodType), "methodType");
            }
        }

        public static HttpMethod GetMethod(this HttpMethodType methodType)
        {
            switch (methodType)
            {
                case HttpMethodType.Get:
                    return HttpMethod.Get;
                case HttpMethodType.Post:
                    return HttpMethod.Post;
                case HttpMethodType.Put:
                    return HttpMethod.Put;
                case HttpMethodType.Delete:
                    return HttpMethod.Delete;
                case HttpMethodType.Patch:
                    // Built from the "PATCH" verb string rather than taken from a static
                    // HttpMethod member.
                    return new HttpMethod(Patch);

                default:
                    // Throws a plain Exception here, not an ArgumentException as GetString does;
                    // NotSet lands here.
                    throw new Exception(string.Format("Unsupported http method '{0}'", methodType));
            }
        }
    }
}
