// Stand-in for Android.OS.Bundle (Mono.Android): the saved state; a first start passes none.
namespace Android.OS
{
    public partial class Bundle
    {
    }
}
