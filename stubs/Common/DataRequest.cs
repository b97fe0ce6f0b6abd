// Stand-in for the host's shared library: the two clients of the back-end server. Both post or get
// JSON and read the server's {"status","message","data"} answer into a Result.
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Common
{
    /// <summary>The old API: base URL, sending Key and Secret with each request.</summary>
    public class DataRequest
    {
        public string Key { get; set; }
        public string Secret { get; set; }
        public string URL { get; set; }

        public Result<T> Post<T>(string url, string json = null, int timeout = Http.DefaultTimeout)
        {
            return Http.Send<T>("POST", URL, url, json, timeout, this);
        }

        /// <summary>
        /// Runs the SQL with the args bound to its "?" in order and returns the first column of the
        /// first row; throws when the call fails or there is no row.
        /// </summary>
        public T QueryOne<T>(string sql, params object[] args)
        {
            var result = Post<T>("/sql/queryOne", JsonConvert.SerializeObject(new { sql, args }));
            if (result.Status != "success")
                throw new InvalidOperationException(result.Message);
            return result.Data;
        }
    }

    /// <summary>The new API, under the base URL given to the constructor.</summary>
    public class DataRequestNew
    {
        private readonly string _url;

        public DataRequestNew(string url)
        {
            _url = url;
        }

        public Result<T> Post<T>(string url, string json = null, int timeout = Http.DefaultTimeout)
        {
            return Http.Send<T>("POST", _url, url, json, timeout, null);
        }

        public Result<T> Query<T>(string url, string json = null, int timeout = Http.DefaultTimeout)
        {
            return Http.Send<T>("GET", _url, url, json, timeout, null);
        }
    }

    internal static class Http
    {
        public const int DefaultTimeout = 100000;

        /// <summary>An unreachable server or a failed call gives Status "error" with the reason.</summary>
        public static Result<T> Send<T>(string method, string baseUrl, string url, string json, int timeout, DataRequest credentials)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(baseUrl.TrimEnd('/') + url);
                request.Method = method;
                request.Timeout = timeout;
                request.ContentType = "application/json; charset=utf-8";
                if (credentials != null)
                {
                    request.Headers["Key"] = credentials.Key;
                    request.Headers["Secret"] = credentials.Secret;
                }
                var body = Encoding.UTF8.GetBytes(json ?? "");
                if (method == "POST" || body.Length > 0)
                {
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return JsonConvert.DeserializeObject<Result<T>>(reader.ReadToEnd());
            }
            catch (Exception ex)
            {
                return new Result<T> { Status = "error", Message = ex.Message };
            }
        }
    }
}
