/*
 * Attribute that stores an integer maxTagIdx and can be applied to any target.
 */
using System;
using UnityEngine;

namespace Kiss.Network
{
    [AttributeUsage(AttributeTargets.All)]
    public class SupportsSmartTag : System.Attribute
    {
        public int maxTagIdx { get; private set; }

        public SupportsSmartTag(int maxTagIdx)
        {
            this.maxTagIdx = maxTagIdx;
        }
    }
}
