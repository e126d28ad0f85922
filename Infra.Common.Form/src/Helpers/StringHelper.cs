namespace Infra.Common.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// Same check as Utils.IsPhoneNumber.
        /// </summary>
        public static bool IsPhoneNumber(string phone)
        {
            return Form.Helpers.Utils.IsPhoneNumber(phone);
        }
    }
}
