// Working replacement for More Effective Coroutines (MEC): CancelWith, which ties a coroutine to a GameObject.
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public static class MECExtensionMethods
    {
        /// <summary>
        /// Wraps the coroutine so that it stops, before any further step, once the object is
        /// destroyed or no longer active in the hierarchy.
        /// </summary>
        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            while (gameObject != null && gameObject.activeInHierarchy && coroutine.MoveNext())
            {
                yield return coroutine.Current;
            }
        }
    }
}
