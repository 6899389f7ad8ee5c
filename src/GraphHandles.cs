/*
 * Numbers of a rectangle's manipulation handles; None (0) means the body is hit.
 */
namespace DrawControl
{
	internal enum GraphHandles
	{
		None = 0,
		topLeft,
		top,
		topRight,
		right,
		bottomRight,
		bottom,
		bottomLeft,
		left
	}
}
