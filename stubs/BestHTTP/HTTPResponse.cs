// Replacement for the BestHTTP client library (not its code): a received response.
using System.Net;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
        /// <summary>The body; null when it was streamed to OnStreamingData.</summary>
        public byte[] Data { get; internal set; }
        public string DataAsText { get { return Data == null ? string.Empty : Encoding.UTF8.GetString(Data); } }

        readonly WebHeaderCollection headers;

        internal HTTPResponse(int statusCode, string message, WebHeaderCollection headers)
        {
            StatusCode = statusCode;
            Message = message;
            this.headers = headers;
        }

        /// <summary>First value of the header (name in any case), or null.</summary>
        public string GetFirstHeaderValue(string name)
        {
            var values = headers.GetValues(name);
            return values == null || values.Length == 0 ? null : values[0];
        }

        /// <summary>The Content-Range header ("bytes first-last/length" or "bytes */length"), or null without one.</summary>
        public HTTPRange GetRange()
        {
            var value = GetFirstHeaderValue("content-range");
            if (value == null) return null;
            var p = value.Split(new[] { ' ', '-', '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (p[1] == "*") return new HTTPRange { FirstBytePos = -1, LastBytePos = -1, ContentLength = long.Parse(p[2]) };
            return new HTTPRange { FirstBytePos = long.Parse(p[1]), LastBytePos = long.Parse(p[2]), ContentLength = p[3] == "*" ? -1 : long.Parse(p[3]) };
        }
    }

    public sealed class HTTPRange
    {
        public long FirstBytePos { get; internal set; }
        public long LastBytePos { get; internal set; }
        /// <summary>Length of the whole content; -1 when the server does not know it.</summary>
        public long ContentLength { get; internal set; }
    }
}
