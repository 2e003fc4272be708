/// <summary>
/// The game's own namespace TileTypes: the scripts name it in using lines and need no type from it.
/// </summary>
namespace TileTypes
{
}
