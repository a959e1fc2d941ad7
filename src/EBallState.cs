/*
 * Lists whether a ball is growing, shrinking or at its normal size.
 */
namespace TorveFen
{
	enum EBallState
	{
		Growing,
		Shrinking,
		Normal
	}
}
