// The player (stubs/Player) is the engine's host: it reads the engine's inner state, as Unity's own player does.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Player")]
