using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Calculation.Interfaces;

namespace Service
{
	//Базовый класс для конфигурации плагина
	public class BasePluginOptions
	{
		IPlugin plugin;
		/// <summary>
		/// Kept out of the serialized file and the property grid; Load does not restore it.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public IPlugin Plugin{get{return plugin;}set{plugin=value;}}
		
		public BasePluginOptions(IPlugin plugin)
		{
			this.plugin=plugin;
		}
		public BasePluginOptions()
		{
		}
		/// <summary>
		/// CurrentUser must be set first. Settings are written to the shared file for the admin, on
		/// a client machine or before installation; otherwise they go to a per-Windows-user file.
		/// Plugin must be set here, since it is what names the file.
		/// </summary>
		public virtual void Save()
		{
			if (ApplicationOptions.CurrentUser==""){throw new System.ArgumentException("ApplicationOptions.CurrentUser");}
			// DataPath must end with a separator because the file name is joined by concatenation.
			string path=ApplicationOptions.DataPath;
            string file = "";
            //если администратор или клиентская машина или в установщике(чтобы не создалась копия -когда программа запущена на заустку сервера то создаеться кофия пользоватешля Админ)
            if (ApplicationOptions.CurrentUser.ToLower() == "admin" || ApplicationOptions.IsClientMachine || !ApplicationOptions.IsInstalled)
                file = path + Plugin.GetType().Name + ".pcfg";
            else
                file = path + Plugin.GetType().Name + "_" + Environment.UserName + ".pcfg";
			SerializeHelper.Save(file,GetType(),this);
		}
		/// <summary>
		/// Returns null when the plugin has no options type. The user file is tried first, then the
		/// shared file, and a new default instance is made when neither file exists.
		/// </summary>
		public static BasePluginOptions Load(IPlugin plugin)
		{
			if (ApplicationOptions.CurrentUser==""){throw new System.ArgumentException("ApplicationOptions.CurrentUser");}
			// A plugin without an options type has no stored settings.
			if (plugin.OptionsType!=null)
			{
				string path=ApplicationOptions.DataPath;
				string file = path + plugin.GetType().Name + "_" + Environment.UserName + ".pcfg";// пользовательские настройки
                if (ApplicationOptions.CurrentUser.ToLower() == "admin" || ApplicationOptions.IsClientMachine || !ApplicationOptions.IsInstalled)
                    file = path + plugin.GetType().Name + ".pcfg";
				if (System.IO.File.Exists(file))
				{return (BasePluginOptions)SerializeHelper.Load(file,plugin.OptionsType);}
                else
                {
                    // клиент чаще всего будет тут
                   file = path + plugin.GetType().Name + ".pcfg";
                   if (System.IO.File.Exists(file))
                   { return (BasePluginOptions)SerializeHelper.Load(file, plugin.OptionsType); }
                   else return System.Activator.CreateInstance(plugin.OptionsType) as BasePluginOptions;
                }
			}
			else return null;
		}
	}
}
