/*
 * Attribute that marks a response property with the smart tag index it belongs to.
 */
using System;
using UnityEngine;

namespace Kiss.Network
{
    [AttributeUsage(AttributeTargets.All)]
    public class SmartTag : System.Attribute
    {
        public int idx { get; private set; }

        public SmartTag(int idx)
        {
            this.idx = idx;
        }
    }
}
