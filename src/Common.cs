/// <summary>
/// Constants shared by the scripts. Directions go clockwise from the top, so a random int from 0
/// to 3 is a direction; anything below DIRECTION_TOP stops the player.
/// </summary>
public static class Common
{
    public const int DIRECTION_STOP = -1;
    public const int DIRECTION_TOP = 0;
    public const int DIRECTION_RIGHT = 1;
    public const int DIRECTION_DOWN = 2;
    public const int DIRECTION_LEFT = 3;

    public static class RewardedVideoMode
    {
        public const int RETRY = 1;
    }

    public static class PlayerInputType
    {
        public const int GESTURE = 0;
    }
}
