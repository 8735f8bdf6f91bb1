/*
 * Pairs a request to api/modules, carrying a types string, with a response whose modules list
 * stays null if the key is absent.
 */
using System.Collections.Generic;
using Kiss.Network;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class ModuleUpdateResponse
    {
        [JsonProperty]
        public List<Module> modules = null;
    }

    public class ModuleUpdateRequest : ServerRequestBase
    {
        public string types;
        
        public override string requestName
        {
            get { return "api/modules"; }
        }
    }
}
