// Stand-in for the RSG C# promise library (outside code).
namespace RSG
{
    /// <summary>
    /// The settling side of a promise that resolves with a value.
    /// </summary>
    public interface IPendingPromise<PromisedT> : IRejectable
    {
        /// <summary>
        /// A unique ID, useful for debugging
        /// </summary>
        int Id { get; }

        void Resolve(PromisedT value);

        /// <param name="progress">A value between 0-1</param>
        void ReportProgress(float progress);
    }
}
