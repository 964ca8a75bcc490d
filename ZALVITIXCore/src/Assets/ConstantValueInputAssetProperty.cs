/*
 * Typed input property holding a value fixed at construction; this class never raises
 * InputValueChanged.
 */
namespace ZALVITIX.Core.Assets
{
    public class ConstantValueInputAssetProperty<T> : BaseValueInputAssetProperty<T>
    {
        private readonly T _inputValue;

        public override T InputValue => _inputValue;

        public ConstantValueInputAssetProperty(string id, string name, string capabilityID, T inputValue) : base(id, name, capabilityID)
        {
            _inputValue = inputValue;
        }
    }
}
