/*
 * Holds the Android resource identifiers for this library, here the integer for the library_name
 * string. The static constructors of Resource and of each nested class call
 * ResourceIdManager.UpdateIdValues before these values are first used.
 */
#pragma warning disable 1591

namespace Pririrex.Preferences.Droid
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public class Attribute
		{
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{}
		}
		
		public class String
		{
			
			// aapt resource value: 0x7F030000
			public static int library_name = 2130771968;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{}
		}
	}
}
#pragma warning restore 1591
