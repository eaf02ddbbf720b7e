/*
 * Loads embedded images and localized strings from this assembly. Images are looked up as manifest
 * resources under UIControls.Images, and strings come from the GuideStrings resource set named
 * after the assembly. Both throw a plain Exception naming the missing resource instead of
 * returning null.
 */
using System;
using System.IO;
using System.Resources;
using System.Reflection;

namespace UIControls
{
	public class Resource
	{
    public static ResourceManager stringResMan;
    private static string stringResSource;
    
    static Resource()
    {
      Assembly ForColorPicker = System.Reflection.Assembly.GetExecutingAssembly();
      stringResSource = ForColorPicker.GetName().Name +".GuideStrings";
      stringResMan = new ResourceManager(stringResSource, ForColorPicker);
    }

    public static Stream ResourceImage(string resourceStr)
    {
      Assembly ForColorPicker = System.Reflection.Assembly.GetExecutingAssembly();
      Stream str = ForColorPicker.GetManifestResourceStream("UIControls.Images." + resourceStr);
      if (str == null)
      {
        throw new Exception("Image resource missing:\r\n" + resourceStr + " in UIControls.Images");
      }
      return str;
    }

    public static string ResourceString(string resourceStr)
    {
			// This cast throws InvalidCastException if the resource exists but is not a string.
			string res = (string)stringResMan.GetObject(resourceStr);
			if (res == null)
      {
        throw new Exception("Resource not found:\r\n" + resourceStr + " in " + stringResSource);
      }
		  return res;
    }

	}
}
