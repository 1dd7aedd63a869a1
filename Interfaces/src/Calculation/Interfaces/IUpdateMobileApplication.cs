/*
 * Mobile app updates: a platform enum with Android as its only member, a service returning version
 * text and installer bytes per platform, and a connection that sends a command string with data
 * bytes and returns bytes.
 */
namespace Calculation.Interfaces
{
	public enum MobilePlatform
	{
		Android
	}

	public interface IUpdateMobileApplication
	{
		string GetVersion(MobilePlatform platform);
		byte[] GetInstaller(MobilePlatform platform);
	}

	public interface IUpdateMobileApplicationConnection
	{
		byte[] SendData(string command, byte[] data);
	}

	
}
