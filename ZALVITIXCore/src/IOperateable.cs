namespace ZALVITIX.Core {
    /// <summary>
    /// Something an OperatorType can be applied to: set, add, subtract, multiply and divide.
    /// </summary>
    public interface IOperateable<U> : ISetable<U>, IAddable<U>, IMultiplyable<U> {
    }
}
