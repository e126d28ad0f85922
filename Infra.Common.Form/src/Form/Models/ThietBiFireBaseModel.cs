/*
 * Pairs a ThietBiID with its FireBaseToken string; it has no logic.
 */
namespace Infra.Common.Form.Models
{
    public class ThietBiFireBaseModel
    {
        public string ThietBiID { get; set; }

        public string FireBaseToken { get; set; }
    }
}
