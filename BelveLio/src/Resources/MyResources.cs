/*
 * Fetches a named object from the project resources, cast to Image.
 */
using System.Drawing;

using BelveLio.Properties;

namespace BelveLio.Resources
{
	public class MyResources
	{
		public static Image GetImage (string key)
		{
			return (Image) BelveLio.Properties.Resources.ResourceManager.GetObject (key);
		}
	}
}
