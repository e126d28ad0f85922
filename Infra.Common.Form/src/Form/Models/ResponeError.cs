/*
 * Holds the error, error_description and Message texts of an error response.
 */
namespace Infra.Common.Form.Models
{
    public class ResponeError
    {
        public string error { get; set; }
        public string error_description { get; set; }
        public string Message { get; set; }
    }
}
