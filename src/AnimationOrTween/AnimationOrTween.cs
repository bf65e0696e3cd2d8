namespace AnimationOrTween
{
  /// <summary>
  /// Which direction to play the animation in.
  /// </summary>

  public enum Direction
  {
    /// <summary>
    /// Values double as a sign: -1 plays backward, 1 forward, and 0 toggles.
    /// </summary>
    Reverse = -1,
    Toggle = 0,
    Forward = 1,
  }

  /// <summary>
  /// Action to perform when the tween gets enabled.
  /// </summary>

  public enum EnableCondition
  {
    DoNothing = 0,
    EnableThenPlay = 1,
    IgnoreDisabledState = 2,
  }

  /// <summary>
  /// Action to perform when the tween was playing, but the object got disabled.
  /// Note that changing the state of the game object will reset the tween, preventing this from working
  /// correctly unless the tween is being disabled from within the same game object.
  /// </summary>
  public enum DisableCondition
  {
    /// <summary>
    /// The sign matches the Direction values: -1 disables after playing in reverse, 1 after playing
    /// forward.
    /// </summary>
    DisableAfterReverse = -1,
    DoNotDisable = 0,
    DisableAfterForward = 1,
  }
}
