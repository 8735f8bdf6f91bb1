/*
 * Lists contests read from keyed data and builds contest image links from a template with {id} and
 * {resolution} placeholders. The rules link is returned exactly as stored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Kiss.Utils;
using UnityEngine;
using Resolution = Kiss.Utils.Resolution;

namespace Kiss.Config {

    [Serializable]
    [DataContract]
    public class ContestConfig{

        [DataMember] public List<Contest> contests { get; private set; }
        
        [DataMember(Name = "contest_image_url_template")] 
        public string contestImageUrlTemplate { get; private set; }
        
        [DataMember(Name = "contest_rules_url_template")]
        public string contestRulesUrlTemplate { get; private set; }

        public string GetContestImageUrl(string contestId) => 
            contestImageUrlTemplate.Replace("{id}", contestId).Replace("{resolution}", Resolution.currentName);

        public string GetContestRulesUrl() => contestRulesUrlTemplate;

        /// <summary>
        /// Returns the first contest with this id, or null when none matches; the contests list
        /// itself must not be null.
        /// </summary>
        public Contest GetContestById(string contestId) {
            return contests.Find(contest => contest.id == contestId);
        }
    }

    [Serializable]
    [DataContract]
    public class Contest {

        [DataMember] public string id { get; private set; }

        [DataMember] public string name { get; private set; }

    }
}
