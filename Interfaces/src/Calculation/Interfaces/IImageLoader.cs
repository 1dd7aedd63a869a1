/*
 * Converts images between object and byte array form, and loads image bytes for a Type and a path.
 */
using System;

namespace Calculation.Interfaces
{
	public interface IImageLoader
	{
		byte[] LoadImage(Type type, string path);

		object GetImage(byte[] imageSource);

		byte[] SetImage(object image);
	}
}
