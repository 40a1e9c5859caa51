/// <summary>
/// Shared gameplay enumerations and timing constants for a match-three board. They cover candy
/// colours, awarded special candies, blockers and board elements, match shapes, props and level
/// limits. The constants are delays in seconds that pace match suggestions, rewarded-candy creation
/// and explosion, and the end-game popup.
/// </summary>
public enum AwardedSpecialCandyType
{
    Striped,			//条状物
    Wrapped				//包装物
}

public enum BlockActions
{
    None,
    Jump,
    Press,
    Normal,
    Width,
    length
}

public enum BlockColor
{
    Blue,
    Green,
    Orange,
    Purple,
    Yellow,
}

public enum CandyType
{
    /// <summary>
    /// The five colour members come first, so they take the values 0 to 4, and RandomCandy is 5.
    /// </summary>
    BlueCandy,
    GreenCandy,
    OrangeCandy,
    PurpleCandy,
    YellowCandy,
    RandomCandy
}

public enum CoinIcon
{
    VerySmall,
    Small,
    MediumSmall,
    MediumLarge,
    Large,
    VeryLarge
}

public enum CollectableType
{
    Cherry,				    //樱桃
    Watermelon		        //西瓜
}

public enum ElementType
{
    None,
    Honey,
    Ice,
    Syrup1,
    Syrup2
}

public static class GameplayConstants
{
    /// <summary>
    /// All four values are in seconds.
    /// </summary>
    public const float TimeBetweenRandomMatchSuggestions = 5f;
    public const float TimeBetweenRewardedCandiesCreation = 0.5f;
    public const float TimeBetweenRewardedCandiesExplosion = 1f;
    public const float EndGamePopupDelay = 0.75f;
}

// 关卡目标种类
public enum LimitType
{
    Moves,
    Time
}

public enum MatchType
{
    Horizontal,
    Vertical,
    TShaped,
    LShaped,
    CShaped
}

public enum PropType
{
    None,
    Striped,
    Bomb,
    ColorBomb,
    Switch,    
    AddTime,
    ColorGun,
    Plane,
}

public enum SpecialBlockType
{
    Marshmallow,
    Chocolate,
    Unbreakable
}

public enum StripeDirection
{
    Horizontal,
    Vertical
}
