/*
 * Maps entity id strings to service regions, with add, remove and lookup methods that take one
 * private lock and ignore null or empty ids.
 */
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    public class EntityToServiceRegionMap : Dictionary<string, ServiceRegion>
    {
        private readonly object _lock = new object();

        public void AddEntity(string entityId, ServiceRegion serviceRegion)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                return;
            }
            lock (_lock)
            {
                // Duplicate adds are ignored, so the first region registered for an id stays until
                // it is removed.
                if (ContainsKey(entityId))
                {
                    return;
                }
                Add(entityId, serviceRegion);
            }
        }

        public void RemoveEntity(string entityId)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                return;
            }

            lock (_lock)
            {
                if (!ContainsKey(entityId))
                {
                    return;
                }
                Remove(entityId);
            }
        }

        public ServiceRegion GetServiceRegion(string entityId)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                return ServiceRegion.None;
            }
            lock (_lock)
            {
                // Unknown ids, like null or empty ones, read as ServiceRegion.None, so callers get
                // None instead of a KeyNotFoundException.
                return ContainsKey(entityId) ? this[entityId] : ServiceRegion.None;
            }
        }
    }
}
