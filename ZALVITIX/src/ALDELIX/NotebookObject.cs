/*
 * Holds a single public name string, with no methods or other state.
 */
using UnityEngine;

namespace ALDELIX
{
    class NotebookObject
    {
        public string name;
    }
}
