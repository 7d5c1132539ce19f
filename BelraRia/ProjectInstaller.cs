/*
 * Lets install tools register the service to start automatically under the LocalSystem account.
 */
using System.ComponentModel;
using System.ServiceProcess;
using System.Configuration.Install;

namespace BelraRia
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            // Fills the Installers collection; without this call installing registers nothing.
            InitializeComponent();
        }
    }
}
