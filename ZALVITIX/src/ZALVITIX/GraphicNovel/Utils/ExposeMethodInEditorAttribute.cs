using System;

namespace ZALVITIX.GraphicNovel
{
    /// <summary>
    /// Marks a method that the Unity editor offers as a button on the component; at run time it
    /// has no effect.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExposeMethodInEditorAttribute : Attribute
    {
    }
}
