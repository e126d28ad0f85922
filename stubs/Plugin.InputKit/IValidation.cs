// Stand-in for the Plugin.InputKit package: the contract of a rule an input's value is checked against.
namespace Plugin.InputKit.Shared.Validations
{
    public interface IValidation
    {
        /// <summary>Shown when Validate fails.</summary>
        string Message { get; }

        bool Validate(object value);
    }
}
