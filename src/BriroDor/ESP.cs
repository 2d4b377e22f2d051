using System;
using System.ServiceProcess;

namespace BriroDor
{
    /// <summary>
    /// The product's components as the panels see them: whether each is installed, its licence
    /// and its health.
    /// </summary>
    internal static class ESP
    {
        public enum Component
        {
            UrlFiltering,
            EndpointSecurityEngine
        }

        public enum Status
        {
            Checking,
            Healthy,
            Unhealthy,
            Unknown
        }

        public enum LicenseState
        {
            Licensed,
            Unknown
        }

        /// <summary>
        /// A component is available when its Windows service is installed, running or not.
        /// </summary>
        public static bool IsComponentAvailable(Component component)
        {
            try
            {
                using (ServiceController sc = new ServiceController(component == Component.UrlFiltering ? "UFAgentMon" : "EseService"))
                {
                    ServiceControllerStatus status = sc.Status;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only URL filtering carries a licence here; anything but the agent's valid state, or no
        /// answer, is Unknown. A service that does not run throws HostNotRunningException.
        /// </summary>
        public static LicenseState GetLicenseState(Component component)
        {
            long lLicenseState;
            if (component == Component.UrlFiltering &&
                AgentMonitor.Instance.GetLicenseState(out lLicenseState) &&
                lLicenseState == AgentMonitor.UF_LICENSESTATE_VALID)
            {
                return LicenseState.Licensed;
            }
            return LicenseState.Unknown;
        }

        /// <summary>
        /// URL filtering is healthy while its filter is on. The engine's service reports no health,
        /// so its health is Unknown.
        /// </summary>
        public static Status GetHealth(Component component)
        {
            string sFilterOffReason;
            if (component == Component.UrlFiltering)
                return AgentMonitor.Instance.IsFilterOn(out sFilterOffReason) ? Status.Healthy : Status.Unhealthy;
            return Status.Unknown;
        }
    }
}
