// Stand-in for Greyman's off-screen indicator (Greyman.OffScreenIndicator): plain stand-in; it keeps the indicated transforms, the arrows are not drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Greyman
{
    /// <summary>Points screen-edge arrows at transforms that are off screen. Here it only keeps
    /// the list of indicated transforms and their indicator type.</summary>
    public class OffScreenIndicator : MonoBehaviour
    {
        public static OffScreenIndicator instance;

        private readonly List<KeyValuePair<Transform, int>> indicated = new List<KeyValuePair<Transform, int>>();

        /// <summary>Host: the transforms being indicated, with their indicator type.</summary>
        public IList<KeyValuePair<Transform, int>> Indicated
        {
            get { return indicated.AsReadOnly(); }
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(instance, this))
            {
                instance = null;
            }
        }

        public void AddIndicator(Transform target, int indicatorID)
        {
            if (target == null)
            {
                return;
            }
            RemoveIndicator(target);
            indicated.Add(new KeyValuePair<Transform, int>(target, indicatorID));
        }

        public void RemoveIndicator(Transform target)
        {
            indicated.RemoveAll(entry => ReferenceEquals(entry.Key, target));
        }
    }
}
