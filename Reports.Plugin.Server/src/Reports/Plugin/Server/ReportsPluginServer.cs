/*
 * InitPlugin registers the plugin's types with DataTypes: the template and report document with
 * their static TypeId values, and both chapter classes without one.
 */
using Calculation.Interfaces;
using Calculation.Database;


namespace Reports.Plugin.Server
{
    public class ReportsPluginServer : IServerPlugin 
    {
        public void InitPlugin()
        {
            DataTypes.AddType(typeof(ReportTemplate), ReportTemplate.TypeId);
            DataTypes.AddType(typeof(ReportDocument), ReportDocument.TypeId);
            DataTypes.AddType(typeof(ReportsChapter));
            DataTypes.AddType(typeof(ReportTemplateChapter));
        }
    }
}
