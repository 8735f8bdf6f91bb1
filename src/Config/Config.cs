/*
 * Configuration shapes filled by a serializer: Module holds a typed, switchable entry with
 * free-form parameters, and NewbieGiftsData nests two NewbieGiftFrom objects, each holding two
 * lists of gift ids, so a lookup picks a from-side first and a to-side second.
 */
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Leagues;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable, DataContract]
public class Module
{
    [DataMember]
    public string type { get; private set; }

    [DataMember]
    public bool enabled { get; private set; }

    /// <summary>
    /// Declared as object, so its runtime shape depends on the serializer, and callers read it
    /// according to type.
    /// </summary>
    [DataMember]
    public object parameters { get; private set; }
}

namespace Kiss.Config
{
    public class NewbieGiftsData
    {
        public NewbieGiftFrom fromFemale;
        public NewbieGiftFrom fromMale;

        public NewbieGiftsData(NewbieGiftFrom fromFemale, NewbieGiftFrom fromMale)
        {
            this.fromFemale = fromFemale;
            this.fromMale = fromMale;
        }
    }

    public class NewbieGiftFrom
    {
        public List<uint> toFemale;
        public List<uint> toMale;

        public NewbieGiftFrom(List<uint> toFemale, List<uint> toMale)
        {
            this.toFemale = toFemale;
            this.toMale = toMale;
        }
    }
}
