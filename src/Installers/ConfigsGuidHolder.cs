/*
 * Serializable holder for two ConfigGuid values, so they can be set in serialized data.
 */
using System;
using JutsuGamesConfig.Runtime;

namespace Installers
{
    [Serializable]
    public class ConfigsGuidHolder
    {
        public ConfigGuid hordesControllerGuid;
        public ConfigGuid vehicleCollisionGuid;
    }
}
