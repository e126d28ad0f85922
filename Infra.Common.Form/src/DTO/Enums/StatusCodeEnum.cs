namespace Infra.Common.DTO.Enums
{
    /// <summary>
    /// Outcome of a server call. Callers compare with Success (0); every failure is Error.
    /// </summary>
    public enum StatusCodeEnum
    {
        Success = 0,
        Error = 1
    }
}
