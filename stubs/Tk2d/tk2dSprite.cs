// Stand-in for 2D Toolkit: tk2dSprite (a sprite from a collection; see tk2dBaseSprite).
public class tk2dSprite : tk2dBaseSprite
{
}
