/*
 * Base class for services that are reached by reference, through a proxy, across application
 * domain boundaries.
 */
using System;

namespace Pritatro.CommonCPS.Server.ServiceModel
{
    public abstract class RMServiceBase : MarshalByRefObject
    {
        /// <summary>
        /// Nothing in this class assigns it, so derived services must set it.
        /// </summary>
        protected SessionInfo sessionInfo;
    }
}
