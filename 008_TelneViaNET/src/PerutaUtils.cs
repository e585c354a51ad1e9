using System.Collections.Generic;

namespace TelneVia
{

    /// <summary>
    /// Results are produced lazily, so the input is enumerated again at every level and must be
    /// re-enumerable.
    /// </summary>
    public static class PermuteUtils
    {
        /// <summary>
        /// Returns permutations of a list, taken count at a time
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Permute<T>(IEnumerable<T> list, int count)
        {
            // One empty sequence ends the recursion, and each level prepends one element to it.
            // For example, [a,b,c] with count 2 gives ab, ac, ba, bc, ca, cb. A count above the
            // length yields nothing.
            if (count == 0)
            {
                yield return new T[0];
            }
            else
            {
                int startingElementIndex = 0;

                foreach (T startingElement in list)
                {
                    // Items are skipped by index, not by value, so equal items count as distinct.
                    // For example, [x,x] with count 2 yields xx twice.
                    IEnumerable<T> remainingItems = AllExcept(list, startingElementIndex);

                    foreach (IEnumerable<T> permutationOfRemainder in Permute(remainingItems, count - 1))
                        yield return Concat(new T[] { startingElement }, permutationOfRemainder);

                    startingElementIndex++;
                }
            }
        }

        public static IEnumerable<T> Concat<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            foreach (T item in a)
                yield return item;
            foreach (T item in b)
                yield return item;
        }

        /// <summary>
        /// Returns a sequence that provides all but one item of input (by skipping an item at a specific index)
        /// </summary>
        public static IEnumerable<T> AllExcept<T>(IEnumerable<T> input, int indexToSkip)
        {
            int index = 0;
            foreach (T item in input)
            {
                if (index != indexToSkip)
                    yield return item;

                index++;
            }
        }
    }
}
