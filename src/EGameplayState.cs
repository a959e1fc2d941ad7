/*
 * Names the game's phases; the tests set Gameplay.GameplayState and wait on it.
 */
namespace TorveFen
{
    enum EGameplayState
    {
        NoGame,
        BallsGrowing,
        BallsShrinking,
        BallMoving,
        Playing,
        DealingSquares,
    }
}
