// Stand-in for Windows' ClickOnce runtime (System.Deployment.Application), which Mono's
// System.Deployment lacks: a program started under Mono is never a ClickOnce (network) deployment.
// Only the members cs_accessories.GetVersionProgram calls.
using System;

namespace System.Deployment.Application
{
    public sealed class ApplicationDeployment
    {
        private ApplicationDeployment() { }

        public static bool IsNetworkDeployed => false;

        public static ApplicationDeployment CurrentDeployment =>
            throw new InvalidOperationException("Application identity is not set: the program was not deployed with ClickOnce.");

        public Version CurrentVersion => new Version(0, 0, 0, 0);
    }
}
