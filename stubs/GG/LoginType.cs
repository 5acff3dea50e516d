// Stand-in for LoginType (GG platform SDK): how the player signs in to GG.
namespace DraviDex
{
	public enum LoginType
	{
		None,
		Facebook
	}
}
