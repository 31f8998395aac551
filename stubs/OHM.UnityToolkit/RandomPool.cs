// Replacement for the studio toolkit's random helpers: weighted pools and extensions on System.Random.
using System;
using System.Collections;
using System.Collections.Generic;

namespace OHM.UnityToolkit
{
    [Serializable]
    public class RandomPoolElement<T>
    {
        public T element;
        public int weight;
    }

    public static class RandomPoolUtils
    {
        /// <summary>Draws an element with a chance proportional to its weight; default when all weights are zero.</summary>
        public static T DrawElementFromPool<TElem, T>(Random random, List<TElem> pool) where TElem : RandomPoolElement<T>
        {
            int total = 0;
            foreach (var e in pool)
            {
                total += Math.Max(0, e.weight);
            }
            if (total == 0)
            {
                return default(T);
            }
            int draw = random.Next(total);
            foreach (var e in pool)
            {
                draw -= Math.Max(0, e.weight);
                if (draw < 0)
                {
                    return e.element;
                }
            }
            return default(T);
        }
    }

    public static class RandomExtensions
    {
        public static int ListIndex(this Random random, ICollection list)
        {
            return random.Next(list.Count);
        }

        /// <summary>An int in [min, max], max included.</summary>
        public static int MinMax(this Random random, int min, int max)
        {
            return max < min ? min : random.Next(min, max + 1);
        }

        public static bool Bool(this Random random)
        {
            return random.Next(2) == 0;
        }
    }
}
