namespace Infra.Common.Adapter
{
    /// <summary>
    /// How DBApiAdapterBase sends the input: Get as a query string, Post/POST as a JSON body,
    /// FORM and FORM_URLENCODED as an application/x-www-form-urlencoded body. Both spellings are
    /// in use, so both exist.
    /// </summary>
    public enum ResfulApiMethod
    {
        Get,
        Post,
        POST,
        FORM,
        FORM_URLENCODED
    }
}
