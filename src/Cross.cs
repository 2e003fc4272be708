/// <summary>
/// The game's own namespace Cross: the scripts name it in using lines and need no type from it.
/// </summary>
namespace Cross
{
}
