// Stand-in for BestHTTP's HTTPResponse: the status and body of a finished request.
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }

        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; }
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
    }
}
