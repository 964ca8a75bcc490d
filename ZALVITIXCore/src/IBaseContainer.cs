namespace ZALVITIX.Core {
    using System.Collections;
    using System.Collections.Generic;
    /// <summary>
    /// Base interface to store multiple objects of specified type.
    /// </summary>
    /// <typeparam name="T">The type of objects which will be stored</typeparam>
    public interface IBaseContainer<T> : IEnumerable<T> where T : IIDIdentified<string> {

        /// <summary>
        /// Adds an object of type T to the database based on its ID
        /// </summary>
        /// <param name="item">Item of type T to be added, ID will be used to identify it in GetObject</param>
        void Add(T item);

        /// <summary>
        /// Returns an object of type T with the specified 'id'
        /// </summary>
        /// <param name="id">The unique identifier of the object to be returned</param>
        /// <returns>An object of type T if found, otherwise default</returns>
        T Get(string id);

        /// <summary>
        /// Typed lookup by ID. U must be a reference type derived from T, so it narrows the stored
        /// item's type.
        /// </summary>
        U Get<U>(string id) where U : class, T;

        /// <summary>
        /// Returns all objects of type T in this Container.
        /// </summary>
        /// <returns>An IEnumerable containing all objects of type T in this Container</returns>
        IEnumerable<T> GetAll();

        /// <summary>
        /// Return a collection of all objects of type T corresponding to provided IDs.
        /// </summary>
        /// <returns>An IEnumerable containing correspodning objects of type T in this Container</returns>
        IEnumerable<T> GetByIDs(IEnumerable<string> ids);

        /// <summary>
        /// U is constrained only to IIDIdentified&lt;string&gt;, not to T. It may therefore name an
        /// interface outside T's hierarchy.
        /// </summary>
        IEnumerable<U> GetAllOfType<U>() where U : class, IIDIdentified<string>;

        /// <summary>
        /// Returns true if an object with the given 'id' exists in this Container, otherwise false
        /// </summary>
        /// <param name="id">The unique identifier of the object</param>
        /// <returns>True if an object with the given 'id' exists, otherwise false</returns>
        bool Contains(string id);

        /// <summary>
        /// Adds a range of items of type T to the database based on their ID
        /// </summary>
        /// <param name="items">Item list of type T to be added, the ID of the single items will be used to identify it in GetObject</param>
        void AddRange(IEnumerable<T> items);

        /// <summary>
        /// Removes all Items from the database, does not reinitialize the callback event. If you have registered a function to an event of this container, it will still be subscribed.
        /// </summary>
        void Clear();
    }
}
