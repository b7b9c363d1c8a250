// Stand-in for the Master Audio plugin (DarkTonic.MasterAudio): src/ only imports the namespace.
namespace DarkTonic.MasterAudio
{
    // Placeholder so the namespace exists for `using DarkTonic.MasterAudio;`; nothing uses it.
    internal static class MasterAudioNamespacePlaceholder { }
}
