using Infra.Common.DTO.Enums;

namespace Infra.Common.DTO
{
    /// <summary>
    /// Result of one server call: StatusCode Success with Data, or a failure code with Message and
    /// Data left at its default.
    /// </summary>
    public class ResponseDetail<T>
    {
        public StatusCodeEnum StatusCode { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }

    /// <summary>
    /// Same as ResponseDetail&lt;T&gt;, plus the error body the server sent with a failure.
    /// </summary>
    public class ResponseDetail<T, TError> : ResponseDetail<T>
    {
        public TError ErrorData { get; set; }
    }
}
