// Stand-in for the NClone library, not the real library: the one member 015 calls. The deep copy
// of the object graph (polymorphic lists included) is made by the DeepCloner package.
using Force.DeepCloner;

namespace NClone
{
    public static class Clone
    {
        /// <summary>
        /// A deep copy of the object and everything it references
        /// </summary>
        public static T ObjectGraph<T>(T source)
        {
            return source.DeepClone();
        }
    }
}
