using Android.Runtime;

namespace UniversalApp.DeviceServices
{
	[global::Android.Runtime.PreserveAttribute (AllMembers = true)]
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource
	{
	}
}
