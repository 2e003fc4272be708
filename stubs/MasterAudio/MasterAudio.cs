// Stand-in for Master Audio: the namespace DarkTonic.MasterAudio, named in using lines only.
namespace DarkTonic.MasterAudio
{
}
