/*
 * Pairs a message with the ModelState that holds its error list.
 */
namespace Infra.Common.Form.Models
{
    public class ModelStateError
    {
       public string Message { get; set; }
       public ModelState ModelState { get; set; }
    }
}
