// Stand-in for Greyman's off-screen indicator (Greyman.OffScreenIndicator): plain stand-in; it keeps the indicated transforms, the arrows are not drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Greyman
{
    public class OffScreenIndicator : MonoBehaviour
    {
        public static OffScreenIndicator instance;

        /// <summary>Host: the indicated transforms with their indicator type.</summary>
        public readonly Dictionary<Transform, int> Indicated = new Dictionary<Transform, int>(ReferenceEqualityComparer.Instance);

        void Awake() { instance = this; }

        public void AddIndicator(Transform target, int indicatorID) { if (target != null) Indicated[target] = indicatorID; }

        public void RemoveIndicator(Transform target) { Indicated.Remove(target); }
    }
}
