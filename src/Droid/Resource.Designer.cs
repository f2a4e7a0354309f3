#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("WelteRix.Droid.Resource", IsApplication = true)]

namespace WelteRix.Droid
{
	
	/// <summary>
	/// Resource class
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		private Resource()
		{
		}
		
		public partial class Style
		{
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
            private Style()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7F0C0000
			public const int Tabbar = 2131492864;
			
			// aapt resource value: 0x7F0C0001
			public const int Toolbar = 2131492865;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
	}
}
#pragma warning restore 1591
