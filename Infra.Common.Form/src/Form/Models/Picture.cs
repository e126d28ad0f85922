/*
 * Wraps a single Data value as its only, settable property.
 */
namespace Infra.Common.Form.Models
{
    public class Picture
    {
        public Data Data
        {
            get;
            set;
        }
    }
}
