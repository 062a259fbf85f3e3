/*
 * Three screen layout categories, each named after a reference screen.
 */
namespace Assets.Scripts.Views
{
	public enum LayoutScreenType
	{
		LikeIPad133,
		LikePixel177,
		LikeIPhoneX
	}
}
