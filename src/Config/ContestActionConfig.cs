/*
 * Holds contest actions, roles and leagues read from keyed data, plus reward image and animation
 * templates. Actions point to roles through their role field, and the lookup helpers follow that
 * link in either direction. Every lookup tolerates a missing list: object lookups return null and
 * id lookups return 0.
 */
using System;
using System.Runtime.Serialization;
using Kiss.Utils;
using UnityEngine;
using System.Collections.Generic;

namespace Kiss.Config {

    [Serializable]
    [DataContract]
    public class ContestActionConfig {

        [DataMember] public List<Actions> actions { get; private set; }
        
        [DataMember] public List<Role> roles { get; private set; }
        
        [DataMember] public List<Leagues> leagues { get; private set; }

        [DataMember(Name = "reward_image_template")] public string rewardImageTemplate { get; private set; }

        [DataMember(Name = "actions_animations")] public string actionsAnimationsTemplate { get; private set; }

        public Actions GetActionById(int actionId) {
            return actions == null ? null : actions.Find(action => action.id == actionId);
        }

        public Role GetRoleById(int roleId) {
            return roles == null ? null : roles.Find(role => role.id == roleId);
        }

        /// <summary>
        /// Returns 0 both when the list is missing and when no action has this id, so 0 serves as
        /// the not-found value.
        /// </summary>
        public int GetRoleIdByActionId(int actionId) {
            if (actions == null) {
                return 0;
            }
            var action = actions.Find(x => x.id == actionId);
            return action != null ? action.role : 0;
        }
        
        /// <summary>
        /// Takes the first action whose role matches. When several actions share a role, this
        /// method returns only the earliest one.
        /// </summary>
        public int GetActionIdByRoleId(int roleId) {
            if (actions == null) {
                return 0;
            }
            var action = actions.Find(x => x.role == roleId);
            return action != null ? action.id : 0;
        }

        /// <summary>
        /// Chains the two lookups: an action with id 5 and role 2 leads to GetRoleById(2). An
        /// unknown action id passes 0 on, which returns null unless some role has id 0.
        /// </summary>
        public Role GetRoleByActionId(int actionId) => GetRoleById(GetRoleIdByActionId(actionId));
        
        public Actions GetActionByRoleId(int roleId) => GetActionById(GetActionIdByRoleId(roleId));

        /// <summary>
        /// Matches on the league's code text, not on a numeric id.
        /// </summary>
        public Leagues GetLeagueById(string leagueId) {
            return leagues == null ? null : leagues.Find(league => league.code == leagueId);
        }


    }

    [Serializable]
    [DataContract]
    public class Leagues {
        [DataMember] public string code { get; private set; }
        
        [DataMember] public string name { get; private set; }
        
        [DataMember(Name = "name_prepositional")]
        public string namePrepositional { get; private set; }
    }
    
    [Serializable]
    [DataContract]
    public class Actions {

        [DataMember] public int id { get; private set; }

        [DataMember] public string name { get; private set; }

        [DataMember] public uint cost { get; private set; }

        [DataMember] public int limit { get; private set; }

        [DataMember] public int role { get; private set; }

    }

    [Serializable]
    [DataContract]
    public class Role {

        [DataMember]
        public int id { get; private set; }

        [DataMember] public string name { get; private set; }

        [DataMember(Name = "name_gCase")] public string nameGenitiveCase { get; private set; }
    }
}
