/*
 * Plugin entry point: InitPlugin registers both chapter types and both row types with the
 * framework and publishes the shared MailServerManager instance as the IMailManager service.
 */
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;
using Calculation.Service;
using Service;

namespace Mail.Plugin.Server
{
    public class MailServerPlugin : IServerPlugin
    {
       public void InitPlugin()
        {
            DataTypes.AddType(typeof(MailChapter));
            DataTypes.AddType(typeof(ForumChapter));
            DataTypes.AddType(typeof(MailRow));
            DataTypes.AddType(typeof(ForumRow));

            ServiceProvider.AddService<IMailManager>(MailServerManager.Instance);
        }
    }
}
