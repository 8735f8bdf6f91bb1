/*
 * Clan data at two levels: ShortClanData holds the summary fields, and ClanData adds edit and
 * remove permissions, the owner id and the member profiles. Each level has a read-only view.
 * ClanDataReadOnly extends ShortClanDataReadOnly and reaches the extra fields through _clanData,
 * which casts the wrapped object to ClanData. ClanData.readOnly returns that specialised view
 * through the base helper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

using Kiss.Utils;
using Kiss.Player;

namespace Kiss.Clans
{
    [Serializable]
    [DataContract]
    public class ShortClanData : ReadOnlyProvider<ShortClanDataReadOnly>
    {
        [DataMember]
        public int id;

        [DataMember]
        public string name;

        [DataMember]
        public string description;

        [DataMember]
        public int icon;

        [DataMember(Name = "users_count")]
        public int usersCount;

        [DataMember]
        public float points;

        [DataMember(Name = "is_closed")]
        public bool isClosed;
    }

    [Serializable]
    [DataContract]
    public class ClanData : ShortClanData
    {
        [DataMember(Name = "is_can_edit")]
        public bool canEdit;

        [DataMember(Name = "is_can_remove")]
        public bool canRemove;

        [DataMember(Name = "owner_id")]
        public ulong ownerId;

        /// <summary>
        /// Kept as full Profile objects; ClanDataReadOnly maps each one to its readOnly view.
        /// </summary>
        [DataMember]
        public List<Profile> users;
              

        public ClanDataReadOnly readOnly
        {
            get
            {
                return GetSpecializedReadOnly<ClanDataReadOnly>();
            }
        }


        public ClanData() : base()
        {
        }
    }

    /// <summary>
    /// Exposes each summary field of ShortClanData straight from the wrapped object.
    /// </summary>
    public class ShortClanDataReadOnly : ReadOnlyBase<ShortClanData>
    {
        public ShortClanDataReadOnly() : base()
        {

        }

        public int id
        {
            get
            {
                return _object.id;
            }
        }

        public string name
        {
            get
            {
                return _object.name;
            }
        }

        public string description
        {
            get
            {
                return _object.description;
            }
        }

        public int icon
        {
            get
            {
                return _object.icon;
            }
        }

        public int usersCount
        {
            get
            {
                return _object.usersCount;
            }
        }

        public float points
        {
            get
            {
                return _object.points;
            }
        }

        public bool isClosed
        {
            get
            {
                return _object.isClosed;
            }
        }
    }

    public class ClanDataReadOnly : ShortClanDataReadOnly
    {
        public ClanDataReadOnly() : base()
        {

        }

        public bool canEdit
        {
            get
            {
                return _clanData.canEdit;
            }
        }

        public bool canRemove
        {
            get
            {
                return _clanData.canRemove;
            }
        }

        public ulong ownerId
        {
            get
            {
                return _clanData.ownerId;
            }
        }

        /// <summary>
        /// Built fresh on each read. A null member list gives null rather than an empty collection;
        /// otherwise each Profile is mapped to its readOnly view and the results are copied into a
        /// new list.
        /// </summary>
        [DataMember]
        public ReadOnlyCollection<ProfileReadOnly> users
        {
            get
            {
                return _clanData.users == null ? null : _clanData.users.Select(x => x.readOnly).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Uses as, so it is null when the wrapped object is only a ShortClanData.
        /// </summary>
        private ClanData _clanData
        {
            get
            {
                return _object as ClanData;
            }
        }       
    }
}
