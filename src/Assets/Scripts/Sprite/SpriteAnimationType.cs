/// <summary>
/// Names the six kinds of animation a sprite can be given.
/// </summary>
public enum SpriteAnimationType
{
    Fade,
    Scale,
    Rotate,
    Translate,
    Blend,
    Animate
}
