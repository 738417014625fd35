/// <summary>
/// Named constants for the game's discrete choices: collision ends, controller and d-pad placement,
/// directions, skin unlock conditions, pages, platforms and kinds, and UI screens. Every member has
/// an explicit value, so stored or cast integers keep their meaning.
/// </summary>
public enum CharacterCollisionPoint {
    Head = 0,
    Tail = 1,
}

public enum ControllerType {
    Right = 0,
    Dynamic = 1,
    Left = 2,
}

public enum DPadDirection {
    Up = 0,
    Right = 1,
    Down = 2,
    Left = 3,
    None = 4,
}

public enum DPadPosition {
    Left = 0,
    Right = 1,
    Dynamic = 2,
}

public enum SkinCondition {
    None = 0,
    Kill = 1,
    Score = 2,
    Survive = 3,
    TotalKill = 4,
    ComeBackTomorrow = 5,
    DailyPlay = 6,
    WatchAd = 7,
    PlayCount = 8,
    ReviveCount = 9,
    StartLongerCount = 10,
}

public enum SkinPageType {
    None = 0,
    Regular = 1,
    Christmas = 2,
}

public enum SkinPlatform {
    None = 0,
    Facebook = 1,
    Twitter = 2,
    Youtube = 3,
    Instagram = 4,
}

public enum SkinType {
    Multible = 0,
    Shareable = 1,
    Condition = 2,
}

public enum UIScreenType {
    None = 0,
    First = 1,
    Menu = 2,
    Game = 3,
    Dead = 4,
    Screenshot = 5,
    StartOffer = 6,
    Revive = 7,
    Skins = 8,
    Congrats = 9,
    Tutorial = 10,
    Settings = 11,
    ConnectionLost = 12,
}

/// <summary>
/// Same names and values as DPadDirection, so casting one to the other by number maps each
/// direction to its namesake, None included.
/// </summary>
public enum UnitDirection {
    Up = 0,
    Right = 1,
    Down = 2,
    Left = 3,
    None = 4,
}
